using UnityEngine;

/// <summary>
/// Has no behaviour; virtual jump presses reach PlayerClass through its event callbacks.
/// </summary>
public class VirtualButtonClass : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
