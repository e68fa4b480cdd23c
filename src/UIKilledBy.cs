/*
 * Adds a line of kill text under this object: each AddKill takes a pooled copy of the prefab, sets
 * all its text components to the given text and hands it back to the pool after DestroyDelay
 * seconds.
 */
using UnityEngine;
using TMPro;

public class UIKilledBy : MonoBehaviour 
{
	public GameObject KilledByPrefab;
	public float DestroyDelay = 1.6f;

	public void AddKill(string text)
	{
		GameObject o = PoolManager.Get.GetObject (KilledByPrefab);
		// Passing false keeps the prefab's local layout under the new parent.
		o.transform.SetParent (transform, false);
		TextMeshProUGUI[] texts = o.GetComponentsInChildren<TextMeshProUGUI>();
		for (int t = 0; t < texts.Length; t++)
		{
			texts[t].text = text;
		}
		PoolManager.Get.ReleaseDelayed(o, DestroyDelay);
	}            
}
