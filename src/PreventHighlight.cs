/*
 * Button that also receives drag events and only logs each one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PreventHighlight : Button, IDragHandler {
    public void OnDrag(PointerEventData eventData)
    {
        Debug.Log("drag");
    }
}
