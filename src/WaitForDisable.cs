/*
 * Deactivates GameObjectToDisable once WaitToDisable seconds (three by default) have passed after
 * this component starts.
 */
using UnityEngine;
using System.Collections;


public class WaitForDisable : MonoBehaviour
{

    public GameObject GameObjectToDisable;
    public float WaitToDisable = 3f;

    void Start ()
    {
        StartCoroutine(Disable ());
    }

    IEnumerator Disable ()
    {
        yield return new WaitForSeconds (WaitToDisable);
        GameObjectToDisable.SetActive (false);
    }
}
