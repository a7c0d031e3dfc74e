/*
 * Camera component whose Start and Update bodies are empty.
 */
using UnityEngine;

public class MainCameraClass : MonoBehaviour
{
    private void Start()
    {
    }

    void Update()
    {
    }
}
