/*
 * Shows the build version, loads the multiplayer demo scene on play, and quits the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class MainMenuClass : MonoBehaviour
{
    private TextMeshProUGUI version;

    private void Awake()
    {
        version = GameObject.Find("Version").GetComponent<TextMeshProUGUI>();
        version.text = "Build: " + Application.version;
    }

    public void playGame()
    {
        SceneManager.LoadScene("Blob-Multiplayer-Demo");
    }

    public void QuitGame()
    {
        Debug.Log("QUIT!");
        Application.Quit();
    }
}
