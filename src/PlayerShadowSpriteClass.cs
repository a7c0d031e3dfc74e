/*
 * Places a shadow sprite from its parent's position in LateUpdate, after movement for the frame.
 * The shadow shifts sideways and is squashed down as the parent rises, and then Offset is added.
 */
using UnityEngine;

public class PlayerShadowSpriteClass : MonoBehaviour
{
    [SerializeField]
    Vector3 Offset = new Vector3(1.05f, 0.18f, 2f);

    [SerializeField]
    Vector2 shadowFloatingFactor = new Vector2(2.9f, 4.5f); // devided by

    private Transform _shadow_transform;
    private Vector3 shadowPosition;

    void Start()
    {
        _shadow_transform = GetComponent<Transform>();

        _shadow_transform.parent = transform;
        _shadow_transform.localPosition = Offset;
        _shadow_transform.localRotation = Quaternion.identity;
    }


    private void LateUpdate()
    {
        _shadow_transform.localPosition = Offset;
        _shadow_transform.rotation = Quaternion.identity;
        
        shadowPosition = _shadow_transform.parent.position;

        // For example, with the parent at y = 9 and factors (2.9, 4.5), x shifts by about 3.1 and
        // y becomes 2 before Offset is added.
        shadowPosition.x += (shadowPosition.y / shadowFloatingFactor.x);
        shadowPosition.y  = (shadowPosition.y / shadowFloatingFactor.y);

        // Setting the world position here overrides the local offset set above.
        _shadow_transform.transform.position = shadowPosition + Offset;
    }
}
