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
        Vector2 dif = data.position;
        Vector2 center = buttonBack.position;
        var v = (dif - center);
        if (v.sqrMagnitude > 0)
        {
            if (v.magnitude > movementRange)
            {
                dif = center + v.normalized * movementRange;
            }

            buttonKnob.position = dif;
            direction = v.normalized;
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
        buttonKnob.position = buttonBack.position;
        direction = Vector2.zero;
    }
}
