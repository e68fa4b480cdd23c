/*
 * Draws a jagged bolt from a source transform to a target as a chain of pooled segment objects.
 * Each call to Update releases the previous segments and builds a fresh random path, so the bolt
 * flickers frame to frame. Destroy releases the segments. DestroyWithDelay does the same after 0.1
 * s, but only once a caller starts it as a coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Line
{
	public Vector3 A;
	public Vector3 B;
	
	public Line(Vector3 a, Vector3 b)
	{
		A = a;
		B = b;
	}
}

public class LightningBolt
{
	private const float Sway = 80f;
	
	private GameObject mPrefab;
	private List<GameObject> mMeshes = new List<GameObject>();
	private List<Line> mLines;
	private Transform mSource;

	public LightningBolt(GameObject prefab, Transform source, Transform target, bool playerWeapon)
	{
		mPrefab = prefab;
		mSource = source;
		Target = target;
	}
	
	public Transform Target { get; private set; }
	
	public void Update()
	{
		for (int i = 0; i < mMeshes.Count; i++) {
			PoolManager.Get.Release(mMeshes[i]);
		}
		mMeshes.Clear();
		
		mLines = CreateBolt(mSource.position, Target.position);

		for (int i = 0; i < mLines.Count; i++)
		{
			GameObject go = PoolManager.Get.GetObject(mPrefab);

			// Each segment object is centred on its line, stretched along local z to the line's
			// length and turned to face B, which assumes the prefab mesh is one unit long on z.
			go.transform.position =  (mLines[i].A + mLines[i].B) / 2;
			go.transform.localScale = new Vector3(0.5f, 0.5f, (mLines[i].A - mLines[i].B).magnitude);
			go.transform.LookAt(mLines[i].B);
			go.transform.parent = mSource;
			mMeshes.Add(go);
		}
	}
	
	public void Destroy()
	{
		for (int i = 0; i < mMeshes.Count; i++) {
			PoolManager.Get.Release(mMeshes[i]);
		}
		mMeshes.Clear();
	}
	
	public IEnumerator DestroyWithDelay()
	{
		yield return new WaitForSeconds(0.1f);
		Destroy();
	}

	protected List<Line> CreateBolt(Vector3 source, Vector3 dest)
	{
		// The target is flattened to the source's height, so the bolt always lies in a horizontal
		// plane.
		dest.y = source.y;
		List<Line> list = new List<Line>();

		Vector3 diff = dest - source;
		Vector3 c = Vector3.Normalize(new Vector3(diff.z, diff.y, -diff.x)); // rotation de 90 degres
		float goalDistance = diff.magnitude;
		List<float> distances = new List<float>();
		distances.Add(0f);
		
		// One random stop is added per 4 units of distance: 10 units gives i = 0, 1, 2, so three
		// stops after the 0.
		for (int i = 0; i < (goalDistance / 4f); i++) {
			distances.Add(UnityEngine.Random.Range(0f, 1f));
		}

		distances.Sort();

		float jaggedness = 0.0125f;
		Vector3 position = source;
		float prevDisplacement = 0f;

		for (int i = 1; i < distances.Count; i++)
		{
			float fraction = distances[i];
			float scale = goalDistance * jaggedness * (fraction - distances[i - 1]);
			// Over the last 5 % of the length the sideways offset tapers linearly to zero, so the
			// bolt lands on the target; at fraction 0.975 the envelope is 0.5.
			float envelope = (fraction > 0.95f) ? (20f * (1f - fraction)) : 1f;
			float displacement = UnityEngine.Random.Range(-Sway, Sway);
			// Pulls the new offset toward the previous one. Short gaps give a small scale, so the
			// offset stays close to the last one.
			displacement -= (displacement - prevDisplacement) * (1f - scale);
			displacement *= envelope;
			Vector3 point = source + (fraction * diff) + (displacement * c);
			list.Add(new Line(position, point));
			position = point;
			prevDisplacement = displacement;
		}
		
		// A last segment always joins the final jagged point to the exact destination.
		list.Add(new Line(position, dest));
		return list;
	}
}
