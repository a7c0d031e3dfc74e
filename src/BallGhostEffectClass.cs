/*
 * Adds a translucent copy of the ball's sprite as a child named Ghost, drawn with the material of
 * the Player-Wall object. Each frame after movement it keeps the copy unrotated and has it follow
 * the ball's x and z plus Offset. It is shown in defaultColor only while the ball is above y 34;
 * otherwise its alpha is 0.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class BallGhostEffectClass : MonoBehaviour
{
    GameObject _ghost;
    [SerializeField] Vector3 Offset = new Vector3(0f, 33f, 0f);
    Vector3 tempPosition;
    [SerializeField] Vector3 LocalScale = new Vector3(1f, 1f, 0f);
    [SerializeField] Color defaultColor = new Color32(112, 214, 214, 125);
    Color invisibleColor;
    SpriteRenderer renderer;
    SpriteRenderer sr;

    void Start()
    {
        _ghost = new GameObject("Ghost");
        _ghost.transform.parent = gameObject.transform; 
        _ghost.transform.localScale = LocalScale;
        _ghost.transform.localRotation = Quaternion.identity;

        renderer = GetComponent<SpriteRenderer>();

        sr = _ghost.AddComponent<SpriteRenderer>();
        sr.sprite = renderer.sprite;
        sr.material = GameObject.Find("Player-Wall").GetComponent<SpriteRenderer>().material;

        invisibleColor = defaultColor;
        invisibleColor.a = 0;
        sr.color = invisibleColor;
    }

    void LateUpdate()
    {
        if (_ghost.transform.parent.position.y > 34)
        {
            sr.color = defaultColor;
        } else
        {
            sr.color = invisibleColor;
        }

        _ghost.transform.rotation = Quaternion.identity;
        tempPosition = _ghost.transform.parent.position + Offset;
        // The y value is fixed rather than added, so with the default Offset the copy always sits
        // at y 33.
        tempPosition.y = Offset.y;

        _ghost.transform.position = tempPosition;
    }
}
