// Stand-in for Easy Touch Controls' joystick (ETCJoystick, ETCAxis), only the members the game uses:
// a drag from the press position sets the two axes, within the joystick's radius; while it is not
// touched, the arrow keys set them, as ETC's key simulation does. Not the maker's code.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

[Serializable]
public class ETCAxis
{
    public KeyCode positivekey, negativekey;
    public float speed = 1f;
    public float axisValue;
    public float axisSpeedValue;
}

public class ETCBase : MonoBehaviour
{
    public bool enableKeySimulation = true;
}

public class ETCJoystick : ETCBase, IPointerDownHandler, IPointerUpHandler, IDragHandler, IBeginDragHandler
{
    public ETCAxis axisX = new ETCAxis { positivekey = KeyCode.RightArrow, negativekey = KeyCode.LeftArrow };
    public ETCAxis axisY = new ETCAxis { positivekey = KeyCode.UpArrow, negativekey = KeyCode.DownArrow };
    bool mTouched;

    public void OnPointerDown(PointerEventData eventData) { mTouched = true; }
    public void OnBeginDrag(PointerEventData eventData) { }

    public void OnDrag(PointerEventData eventData)
    {
        RectTransform rect = transform as RectTransform;
        float radius = rect != null && rect.sizeDelta.x > 0 ? rect.sizeDelta.x / 2 : 1f;
        Vector2 d = (eventData.position - eventData.pressPosition) / radius;
        if (d.sqrMagnitude > 1) d = d.normalized;
        Set(axisX, d.x);
        Set(axisY, d.y);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        mTouched = false;
        Set(axisX, 0);
        Set(axisY, 0);
    }

    void Update()
    {
        if (mTouched || !enableKeySimulation) return;
        Set(axisX, Key(axisX));
        Set(axisY, Key(axisY));
    }

    static float Key(ETCAxis axis) { return (Input.GetKey(axis.positivekey) ? 1 : 0) - (Input.GetKey(axis.negativekey) ? 1 : 0); }
    static void Set(ETCAxis axis, float value) { axis.axisValue = value; axis.axisSpeedValue = value * axis.speed; }
}
