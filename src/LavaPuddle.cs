/*
 * Keeps a list of players inside its trigger and, every Timer seconds, damages the first listed
 * player that this client owns, so each client damages only its own player.
 */
using UnityEngine;
using System.Collections.Generic;

public class LavaPuddle : MonoBehaviour 
{
	public Weapon Weapon { get; set; }
	public float Timer;
	public float Damage;
	public bool HitPlayer;

	private float mTimer = 0;

	private Collider mCollider;

	private List<Character> mTargets = new List<Character>();

	private void Update()
	{
		mTimer += Time.deltaTime;

		if (mTimer > Timer)
		{
			mTimer = 0;
			IgniteTarget();
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		PlayerController player = other.GetComponent<PlayerController>();
		if (player && !mTargets.Contains(player))
		{
			mTargets.Add(player);
		}
	}

	private void OnTriggerStay(Collider other)
	{
		PlayerController player = other.GetComponent<PlayerController>();
		if (player && !mTargets.Contains(player))
		{
			mTargets.Add(player);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		PlayerController player = other.GetComponent<PlayerController>();
		if (player && mTargets.Contains(player))
		{
			mTargets.Remove(player);
		}
	}

	private void IgniteTarget()
	{
		for (int i = 0; i < mTargets.Count; i++)
		{
			Character player = mTargets[i];
			// Destroyed objects test false through Unity's bool conversion, so they are removed
			// and the index steps back to avoid skipping.
			if (!player)
			{
				mTargets.Remove(player);
				i--;
			}
			else if (player.MyPhotonView.isMine)
			{
				player.Hit(null, Damage, Vector3.zero);
				// The loop stops after the first owned player, so at most one hit lands per tick.
				return;
			}
		}
	}
}
