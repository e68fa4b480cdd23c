/*
 * Activates GameObjectToEnable once WaitToEnable seconds (three by default) have passed after this
 * component starts.
 */
using UnityEngine;
using System.Collections;


public class WaitForEnable : MonoBehaviour
{

    public GameObject GameObjectToEnable;
    public float WaitToEnable = 3f;

    void Start ()
    {
        StartCoroutine(Enable ());
    }

    IEnumerator Enable ()
    {
        yield return new WaitForSeconds (WaitToEnable);
        GameObjectToEnable.SetActive (true);
    }
}
