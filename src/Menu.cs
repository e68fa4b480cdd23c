/*
 * Turns a menu's listed objects and scroll rects on when it swipes in and off when it swipes out;
 * subclasses can override both.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu : MonoBehaviour
{
    public GameObject[] ObjectsToDeactivate;
    /// <summary>
    /// These components are disabled rather than deactivated, so their GameObjects stay active and
    /// visible.
    /// </summary>
    public ScrollRect[] ScrollRectsToDeactivate;

    public virtual void SwipeIn()
    {
        for (int i = 0; i < ObjectsToDeactivate.Length; i++)
            ObjectsToDeactivate[i].SetActive(true);

        for (int i = 0; i < ScrollRectsToDeactivate.Length; i++)
            ScrollRectsToDeactivate[i].enabled = true;
    }

    public virtual void SwipeOut()
    {
        for (int i = 0; i < ObjectsToDeactivate.Length; i++)
            ObjectsToDeactivate[i].SetActive(false);

        for (int i = 0; i < ScrollRectsToDeactivate.Length; i++)
            ScrollRectsToDeactivate[i].enabled = false;
    }
}
