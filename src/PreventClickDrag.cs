/*
 * ScrollRect subclass that adds no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class PreventClickDrag : ScrollRect 
{
   
}
