/*
 * Turns pointer presses and drags on an on-screen joystick into a shared direction. Each event
 * moves the knob toward the pointer, within movementRange, and stores the unit vector and its
 * angle in static fields that other code reads. Release or Reset re-centers the knob and zeroes
 * the direction.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MoveJoystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
    public int movementRange;
    public RectTransform buttonBack;
    public RectTransform buttonKnob;
    public static Vector2 direction;
    public static float angle;

    public void Reset()
    {
        buttonKnob.position = buttonBack.position;
        direction = Vector2.zero;
    }
    private void MyUpdate(PointerEventData data)
    {
        Vector2 inputVector = data.position;
        Vector2 center = buttonBack.position;
        var localPos = inputVector - center;
        // A pointer exactly on the center changes nothing, which avoids normalizing a zero vector.
        if (localPos.sqrMagnitude > 0)
        {
            if (localPos.magnitude > movementRange)
            {
                // Example: with a range of 100, a drag 150 pixels right puts the knob 100 pixels
                // right, with direction (1, 0) and angle 0.
                inputVector = center + localPos.normalized * movementRange;
            }

            buttonKnob.position = inputVector;
            direction = localPos.normalized;
            angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        MyUpdate(eventData);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        MyUpdate(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // angle keeps its last value; only direction is cleared.
        buttonKnob.position = buttonBack.position;
        direction = Vector2.zero;
    }
}
