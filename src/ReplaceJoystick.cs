/*
 * Turns a touch area into a floating joystick. On press, the ETCJoystick is moved toward the
 * touch, clamped to the canvas, and pointer events are forwarded with pressPosition rewritten to
 * its new centre; on release it returns to where it started. Positions are converted between
 * screen pixels and the canvas units of the grandparent RectTransform, with x measured from the
 * right edge when AnchoredOnRight is set. Without a Joystick, it only stores the touched position
 * in Game.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ReplaceJoystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public RectTransform Joystick;
    public bool AnchoredOnRight;
    public bool EnableSliding;

    private ETCJoystick mJoystick;
    private Vector3 mStartPos;
    private RectTransform mCanvas;

    /// <summary>
    /// Margin in canvas units that LimitPosToBounds keeps from the near side and from the top and
    /// bottom edges.
    /// </summary>
    static private float OFFSET = 62.0f;

    //- UNITY ------------------------------------------------------------------
    void Awake()
    {
        if(Joystick)
        {
            Joystick.gameObject.SetActive(true);
            mJoystick = Joystick.GetComponent<ETCJoystick>();
            mStartPos = Joystick.anchoredPosition;
        }

        mCanvas = transform.parent.parent.GetComponent<RectTransform>();
    }

    public void ResetAxis()
    {
        if(mJoystick != null)
        {
            mJoystick.axisX.axisValue = 0.0f;
            mJoystick.axisX.axisSpeedValue = 0.0f;
            mJoystick.axisY.axisValue = 0.0f;
            mJoystick.axisY.axisSpeedValue = 0.0f;
            // A synthetic release puts the joystick back at its start position.
            OnPointerUp(new PointerEventData(EventSystem.current));
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if(!Joystick)
        {
            Game.Get.TouchedPos = eventData.position;
            return;
        }

        Vector2 pos = PointerPosToScreenPos(eventData.position);
        pos = LimitPosToBounds(pos);

        Vector2 localPos = pos - Joystick.anchoredPosition;

        // Example: a canvas 1920 wide, a joystick 200 wide and a screen 1080 wide give about
        // 355.6. A touch farther than half of that from the joystick moves the joystick so the
        // touch lies exactly half of that away, in the same direction.
        float magnitude = mCanvas.sizeDelta.x * Joystick.sizeDelta.x / Screen.width;
        Vector2 offset = 0.5f * magnitude * localPos.normalized;

        if(localPos.sqrMagnitude > 0.25f * magnitude * magnitude)
        {
            Joystick.anchoredPosition = pos - offset;
        }

        // The forwarded press position is the joystick centre in pixels, so the drag is measured
        // from the moved joystick.
        eventData.pressPosition = ScreenPosToPointerPos(Joystick.anchoredPosition);

        mJoystick.OnPointerDown(eventData);
        mJoystick.OnDrag(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if(!Joystick)
        {
            return;
        }

        mJoystick.OnPointerUp(eventData);
        Joystick.anchoredPosition = mStartPos;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if(!Joystick)
        {
            return;
        }

        mJoystick.OnBeginDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if(!Joystick)
        {
            Game.Get.TouchedPos = eventData.position;
            return;
        }

        if(EnableSliding)
        {
            Vector2 pos = PointerPosToScreenPos(eventData.position);
            Vector2 localPos = pos - Joystick.anchoredPosition;

            float magnitude = localPos.magnitude;

            // The joystick follows the finger by the distance beyond 80 canvas units. Example: a
            // finger 100 away moves it 20 toward the finger.
            if(magnitude > 80.0f)
            {
                Vector2 newPos = Joystick.anchoredPosition + (magnitude - 80.0f) * localPos.normalized;
                newPos = LimitPosToBounds(newPos);
                Joystick.anchoredPosition = newPos;
                eventData.pressPosition = ScreenPosToPointerPos(newPos);
            }
        }

        mJoystick.OnDrag(eventData);
    }

    private Vector2 PointerPosToScreenPos(Vector2 pos)
    {
        if(AnchoredOnRight)
        {
            // Right-anchored positions are negative offsets from the right edge. Example: x 1000
            // on a 1080-wide screen with a 1920-wide canvas gives about −142.2.
            pos.x -= Screen.width;
        }

        pos.x = mCanvas.sizeDelta.x * pos.x / Screen.width;
        pos.y = mCanvas.sizeDelta.y * pos.y / Screen.height;
        return pos;
    }

    private Vector2 ScreenPosToPointerPos(Vector2 pos)
    {
        // Inverse of PointerPosToScreenPos.
        pos.x = Screen.width * pos.x / mCanvas.sizeDelta.x;
        pos.y = Screen.height * pos.y / mCanvas.sizeDelta.y;

        if(AnchoredOnRight)
        {
            pos.x += Screen.width;
        }

        return pos;
    }

    /// <summary>
    /// pos is in canvas units, so it is kept inside the canvas's own size.
    /// </summary>
    private Vector2 LimitPosToBounds(Vector2 pos)
    {
        // The far side is clamped to the full canvas width, without the OFFSET margin.
        if(AnchoredOnRight)
        {
            if(pos.x > -OFFSET)
            {
                pos.x = -OFFSET;
            }

            if(pos.x < -mCanvas.sizeDelta.x)
            {
                pos.x = -mCanvas.sizeDelta.x;
            }

            if(pos.y < OFFSET)
            {
                pos.y = OFFSET;
            }

            if(pos.y > mCanvas.sizeDelta.y - OFFSET)
            {
                pos.y = mCanvas.sizeDelta.y - OFFSET;
            }
        }
        else
        {
            if(pos.x < OFFSET)
            {
                pos.x = OFFSET;
            }

            if(pos.x > mCanvas.sizeDelta.x)
            {
                pos.x = mCanvas.sizeDelta.x;
            }

            if(pos.y < OFFSET)
            {
                pos.y = OFFSET;
            }

            if(pos.y > mCanvas.sizeDelta.y - OFFSET)
            {
                pos.y = mCanvas.sizeDelta.y - OFFSET;
            }
        }

        return pos;
    }
}
