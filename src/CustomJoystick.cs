using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// On-screen joystick: a finger pressed and dragged on the background moves the handle within the
/// background's radius. Horizontal is the handle's x offset over that radius, 0 while the offset is
/// within DeadZone, and 0 again once the finger lifts.
/// </summary>
public class CustomJoystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    [SerializeField]
    AxisOptions axisOptions = AxisOptions.Horizontal;

    [SerializeField]
    RectTransform handle;

    Vector2 input = Vector2.zero;

    public float Horizontal
    {
        get { return input.x; }
    }

    public float DeadZone { get; set; }

    public void OnPointerDown(PointerEventData eventData)
    {
        OnDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        RectTransform background = (RectTransform)transform;
        float radius = background.sizeDelta.x / 2;
        Vector2 offset = eventData.position - (Vector2)background.position;

        // Only the chosen axes move the handle.
        if (axisOptions == AxisOptions.Horizontal)
        {
            offset.y = 0f;
        }
        else if (axisOptions == AxisOptions.Vertical)
        {
            offset.x = 0f;
        }

        if (offset.magnitude > radius)
        {
            offset = offset.normalized * radius;
        }

        handle.anchoredPosition = offset;
        input = offset.magnitude / radius > DeadZone ? offset / radius : Vector2.zero;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        input = Vector2.zero;
        handle.anchoredPosition = Vector2.zero;
    }
}
