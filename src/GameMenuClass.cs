/*
 * Handles the demo's reload and quit buttons. Reload tints its button, asks the game manager to
 * reload, then hides the button and restores its colour; quit tints its button and loads the menu
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameMenuClass : MonoBehaviour
{
    private GameManagerClass gameManager;

    private Image reloadButton;
    private Color32 reloadButtonOriginalColor;

    private void Awake()
    {
        gameManager = GameObject.Find("GameManager").GetComponent<GameManagerClass>();

        // The button may already be found by an earlier showReloadButton call from the game
        // manager's Awake.
        if(!reloadButton)
        {
            reloadButton = GameObject.Find("DemoReloadButton").GetComponent<Image>();
        }

        reloadButtonOriginalColor = reloadButton.color;
    }

    public void showReloadButton(bool bShow)
    {
        if(!reloadButton)
        {
            reloadButton = GameObject.Find("DemoReloadButton").GetComponent<Image>();
        }

        reloadButton.enabled = bShow;
    }

    public void ReloadGame()
    {
        reloadButton.color = new Color32(255, 186, 0, 255);

        Debug.Log("Reload the game");

        gameManager.ReloadTheGame();

        reloadButton.enabled = false;
        reloadButton.color = reloadButtonOriginalColor;
    }

    public void QuitGame()
    {
        GameObject.Find("DemoQuitButton").GetComponent<Image>().color = new Color32(255, 186, 0, 255);
        
        Debug.Log("Switch back to Main Menu");

        // Goes back to the menu scene by name.
        SceneManager.LoadScene("Menu-Demo");
    }
}
