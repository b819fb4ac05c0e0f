/*
 * On-screen UI control with two modes chosen by isJusrPress. In button mode, pressing and
 * releasing start and end firing for GameManager.instance.myPlayer. In knob mode, dragging moves a
 * knob and writes the static direction and angle, which any code can read. isDown is static, so it
 * is shared across all instances.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FireJoystick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
	public int movementRange;

    public RectTransform buttonBack;           
    public RectTransform buttonKnob;

    public static Vector2 direction;
    public static float angle = 0;
	public static bool isDown;

	/// <summary>
	/// True selects button mode, in which the knob is hidden and never moves.
	/// </summary>
	public bool isJusrPress;

	void Start ()
	{
		isDown = false;

		if(isJusrPress)
			buttonKnob.gameObject.SetActive(false);
	}

	public void Reset()
	{
		buttonKnob.position = buttonBack.position;
		isDown = false;
	}
	
	/// <summary>
	/// Works from the pointer offset relative to the back image. The knob is clamped to
	/// movementRange, but direction is taken from the unclamped offset.
	/// </summary>
	void MyUpdate(PointerEventData data)
    {
		Vector2 inputVector = data.position; 
		Vector2 backPos = buttonBack.position;
        Vector2 localPos = inputVector - backPos;
	
        // A zero offset leaves the previous direction and angle in place, so a zero vector is
        // never normalized.
        if(localPos.sqrMagnitude > 0)
        {
            if(localPos.magnitude > movementRange)
                inputVector = backPos + localPos.normalized * movementRange;

            buttonKnob.position = inputVector;

            direction = localPos.normalized;
			// Degrees counterclockwise from +x. For example, an offset of (0, 1) gives 90 and (-1,
			// 0) gives 180.
			angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        }
    }

	public void OnDrag(PointerEventData eventData)
    {
		if(!isJusrPress)
		MyUpdate(eventData);
    }
    
	public void OnPointerDown(PointerEventData eventData)
    {
		if(isJusrPress)
			GameManager.instance.myPlayer.StartFireJoystick();
		else
			MyUpdate (eventData);

		isDown = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
		if(isJusrPress)
			GameManager.instance.myPlayer.EndFireJoystick();
		else
			buttonKnob.position = buttonBack.position;

		isDown = false;
    }
}
