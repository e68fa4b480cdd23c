/*
 * Spawns squads of networked enemies and serves as the lookup that spawned enemies use to find
 * their spawner. Every spawner shares one parent, kept in sSpawnersTransform, and GetSpawner
 * indexes it by sibling index, which SpawnSquad sends in the instantiation data. After Delay
 * seconds, the master client spawns when this spawner's container has been empty for Cooldown and
 * the nearest player is farther than MinPlayerDistance. The static sLastSpawnTime spaces spawns
 * from all spawners at least MIN_SPAWN_DELAY apart.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IASpawner : MonoBehaviour
{
	private const float MIN_SPAWN_DELAY = 0.1f;

	/// <summary>
	/// Shared by every spawner, so the spacing holds across all of them.
	/// </summary>
	private static float sLastSpawnTime;

	public float Delay = 60;
	public float Cooldown = 15;
	public float MinPlayerDistance = 100f;
	public List<WaveDesc> Squads;
	public Transform SpawnPositions;
	/// <summary>
	/// Enemies are reparented here by Register, so its child count tells whether this spawner's
	/// enemies are alive.
	/// </summary>
	public Transform SpawnTransorm;
	private static Transform sSpawnersTransform;
	public bool ManualSpawn;
	
	private float mTimeWithEnemies;
	private float mStartTime;
	private bool mStarted;
	private bool mSpawning;

	private void Awake()
	{
		if (sSpawnersTransform == null)
		{
			sSpawnersTransform = this.transform.parent;
		}
		mStartTime = Time.timeSinceLevelLoad;
		// The level's clock starts again at its load, and so does the time of the last spawn.
		sLastSpawnTime = 0;
	}

	private void Update()
	{
		// Manual mode spawns on the F key and skips the delay, cooldown and master checks.
		if (ManualSpawn)
		{
			if (Input.GetKeyDown(KeyCode.F))
			{
				StartCoroutine(SpawnSquad());
			}
			return;
		}

		if (mSpawning)
		{
			return;
		}

		if (!mStarted)
		{
			if (Time.timeSinceLevelLoad - mStartTime > Delay)
			{
				mStarted = true;
			}
			return;
		}

		if (SpawnTransorm.childCount > 0)
		{
			// This runs on every client, and the cooldown counts from the last frame that had
			// children.
			mTimeWithEnemies = Time.timeSinceLevelLoad;
		}

		if (!PhotonNetwork.isMasterClient)
		{
			return;
		}

		if (SpawnTransorm.childCount == 0 && Time.timeSinceLevelLoad - mTimeWithEnemies > Cooldown)
		{
			if (Game.Get.Players.Count > 0)
			{
				PlayerController[] players = Game.Get.Players.ToArray();
				Character.SortByDistance(transform.position, players);
				// Only the nearest player is checked, so every player must be out of range.
				if ((players[0].transform.position - transform.position).sqrMagnitude > MinPlayerDistance * MinPlayerDistance)
				{
					
					StartCoroutine(SpawnSquad());
				}
			}
		}
	}

	public static IASpawner GetSpawner(int spawnerIndex)
	{
		return sSpawnersTransform.GetChild(spawnerIndex).GetComponent<IASpawner>();
	}

	public void Register(IAController enemy)
	{
		enemy.transform.parent = SpawnTransorm;
	}
	
	private List<SquadInfo> GetAntennaSquad()
	{
		WaveDesc waveDesc = Squads[UnityEngine.Random.Range(0, Squads.Count)];
		System.Random rnd = new System.Random();
		// Shuffles the squad entries by sorting them on random keys.
		return waveDesc.Squad.OrderBy(item => rnd.Next()).ToList();
	}

	private IEnumerator SpawnSquad()
	{
		mSpawning = true;

		List<SquadInfo> squad = GetAntennaSquad();

		int enemyCount = 0;
		for (int i = 0; i < squad.Count; i++)
		{
			enemyCount += squad[i].Count;
		}

		int spawnIndex = 0;

		for (int i = 0; i < squad.Count; i++)
		{
			for (int j = 0; j < squad[i].Count; j++)
			{
				while (Time.timeSinceLevelLoad - sLastSpawnTime < MIN_SPAWN_DELAY)
				{
					yield return null;
				}
				sLastSpawnTime = Time.timeSinceLevelLoad;

				// The sibling index and spawn slot sent here are what IAController.Awake reads
				// back.
				PhotonNetwork.InstantiateSceneObject(squad[i].Prefab.name, SpawnPositions.GetChild(spawnIndex).position,
					Quaternion.identity, 0, new object[] { transform.GetSiblingIndex(), spawnIndex });
								
				spawnIndex++;
				// Slots cycle: with 3 spawn positions and 5 enemies the slots are 0, 1, 2, 0, 1.
				spawnIndex %= SpawnPositions.childCount;
			}

			yield return null;
		}
		mSpawning = false;
		yield return null;
	}
}
