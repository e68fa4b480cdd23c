/*
 * Draws a 200-unit sight line along the object's forward axis, cut short at the first hit on the
 * LaserSightTargets layers; the renderer is switched on and off with the component.
 */
using UnityEngine;

public class LaserSight : MonoBehaviour 
{
	private LineRenderer mLineRenderer;

	private void Awake()
	{
		mLineRenderer = GetComponent<LineRenderer>();
		mLineRenderer.widthMultiplier = 0.3f;
	}

	private void OnEnable()
	{
		mLineRenderer.enabled = true;
	}

	private void OnDisable()
	{
		mLineRenderer.enabled = false;
	}

	private void Update()
	{
		mLineRenderer.SetPosition(0, transform.position);
		mLineRenderer.SetPosition(1, transform.position + 200 * transform.forward);
		RaycastHit hit;
		if (Physics.Raycast(transform.position, transform.forward, out hit, 200, (int)Layers.LaserSightTargets))
		{
			mLineRenderer.SetPosition(1, hit.point);
		}
	}
}
