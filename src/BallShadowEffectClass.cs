/*
 * Adds a child named Shadow that reuses the ball's sprite, sorts one step behind it and starts
 * disabled until Tippoff in BallClass enables it. Each frame it is placed from the ball's world
 * position and ignores the ball's rotation.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class BallShadowEffectClass : MonoBehaviour
{
    GameObject _shadow;
    [SerializeField] Material Material;
    [SerializeField] Vector3 Offset = new Vector3(1f, -2.4f, 2f);
    [SerializeField] Vector3 LocalScale = new Vector3(1f, 0.25f, 0f);
    [SerializeField] Vector2 shadowFloatingFactor = new Vector2(2.9f, 4.5f);
    Vector3 shadowPosition;
    SpriteRenderer sr;

    void Start()
    {
        _shadow = new GameObject("Shadow");
        _shadow.transform.parent = gameObject.transform;
        _shadow.transform.localScale = LocalScale;
        _shadow.transform.localPosition = Offset;
        _shadow.transform.localRotation = Quaternion.identity;

        SpriteRenderer renderer = GetComponent<SpriteRenderer>();

        sr = _shadow.AddComponent<SpriteRenderer>();
        sr.sprite = renderer.sprite;
        sr.material = Material;
        sr.enabled = false;
        sr.sortingLayerName = renderer.sortingLayerName;
        sr.sortingOrder = renderer.sortingOrder - 1;
    }

    void LateUpdate()
    {
        _shadow.transform.localPosition = Offset;
        _shadow.transform.rotation = Quaternion.identity;
        shadowPosition = _shadow.transform.parent.position;

        // A higher ball pushes the shadow right and keeps it low. For a ball at (0, 9, 0), x
        // becomes 9/2.9 ≈ 3.1 and y becomes 9/4.5 = 2, and adding Offset (1, -2.4, 2) puts the
        // shadow at about (4.1, -0.4, 2).
        shadowPosition.x = shadowPosition.x + (shadowPosition.y / shadowFloatingFactor.x);
        shadowPosition.y = shadowPosition.y / shadowFloatingFactor.y;
        _shadow.transform.position = shadowPosition + Offset;
    }
}
