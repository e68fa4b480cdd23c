/*
 * Spawns networked pickups at its own position. This happens after an initial Delay, when the
 * spawner has been empty for Cooldown seconds and the nearest player is farther than
 * MinPlayerDistance. Only the master client instantiates. Other clients learn about occupancy
 * through Register and Unregister, which also restart the cooldown. Static state is shared across
 * all spawners: lists grouped by the first object's powerup type, the parent transform used by
 * GetSpawner, and the last spawn time that keeps spawns at least MIN_SPAWN_DELAY apart.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class ObjectSpawner : MonoBehaviour
{
	private const float MIN_SPAWN_DELAY = 0.1f;
	
	private static float sLastSpawnTime;
	private static Transform sSpawnersTransform;
	
	public float Delay = 60;
	public float Cooldown = 15;
	public float MinPlayerDistance = 100;
	public float PowerupLifetime = 30;
	
	public List<GameObject> Objects;
	public List<int> Indices;
	
	private float mTimeWithObject;
	private float mStartTime;
	private bool mStarted;
	private bool mSpawning;
	private float mMasterClientTime;
	
	public static List<ObjectSpawner> sWeaponSpawners = new List<ObjectSpawner>();
	public static List<ObjectSpawner> sPowerUpSpawners = new List<ObjectSpawner>();
	
	public bool HasObject { get; private set; }
	
	public SpawnerObject CurrentObject { get; private set; }
	
	private void Awake ()
	{
		// With no objects to pick from, the spawner disables itself before registering anywhere.
		if (Objects.Count == 0) {
			Debug.LogWarning("no objects in ObjectSpawner " + gameObject.name);
			enabled = false;
			return;
		}
		
		// Starting the empty timer one Cooldown in the past means the first spawn waits only for
		// Delay.
		mTimeWithObject = Time.timeSinceLevelLoad - Cooldown;
		// The level's clock starts again at its load, and so does the time of the last spawn.
		sLastSpawnTime = 0;
		
		PowerUp powerUp = Objects[0].GetComponent<PowerUp>();
		if (powerUp != null) {
			if (powerUp.PowerUpType == PowerUp.Type.Weapon) {
				sWeaponSpawners.Add(this);
			} else {
				sPowerUpSpawners.Add(this);
			}
		}
		
		// Children without a PhotonView are removed.
		for (int i = 0; i < transform.childCount; i++) {
			Transform child = transform.GetChild(i);
			if (child.GetComponent<PhotonView>() == null) {
				Destroy(child.gameObject);
			}
		}
		
		// Every spawner writes its own parent here, and GetSpawner indexes that parent's children,
		// so the lookup matches the sibling index sent at spawn.
		sSpawnersTransform = transform.parent;
		mStartTime = Time.timeSinceLevelLoad;
	}

	private void Update()
	{
		if (!PlayerData.Get.MyCookieData.TutorialCompleted) {
			return;
		}

		if (Game.Get.MasterClientTime < 3) {
			// Sending an RPC when the player joins a room seems unreliable, hmm ...
			return;
		}

		if (mSpawning) {
			return;
		}
		
		if (!mStarted) {
			if (Time.timeSinceLevelLoad - mStartTime > Delay) {
				mStarted = true;
			}
			return;
		}

		// While an object is present, the empty timer keeps moving to now, so Cooldown counts from
		// the moment the object was removed.
		if (HasObject) {
			mTimeWithObject = Time.timeSinceLevelLoad;
		} else if (Time.timeSinceLevelLoad - mTimeWithObject > Cooldown && Game.Get.Players.Count > 0) {
			PlayerController[] players = Game.Get.Players.ToArray();
			Character.SortByDistance(transform.position, players);

			// Squared distances are compared; a MinPlayerDistance of 100 means the nearest player
			// must be over 10000 squared units away.
			if ((players[0].transform.position - transform.position).sqrMagnitude > MinPlayerDistance * MinPlayerDistance) {
				StartCoroutine(SpawnObject());
			}
		}
	}

	private void OnDestroy()
	{
		if (Objects == null || Objects.Count == 0) {
			return;
		}
		PowerUp powerUp = Objects[0].GetComponent<PowerUp>();
		if (powerUp != null) {
			if (powerUp.PowerUpType == PowerUp.Type.Weapon) {
				sWeaponSpawners.Remove(this);
			} else {
				sPowerUpSpawners.Remove(this);
			}
		}
	}
	
	public static ObjectSpawner GetSpawner(int spawnerIndex)
	{
		if (sSpawnersTransform != null) {
			return sSpawnersTransform.GetChild(spawnerIndex).GetComponent<ObjectSpawner>();
		}
		return null;
	}
	
	public void Register(SpawnerObject spawnerObject)
	{
		CurrentObject = spawnerObject;
		HasObject = true;
	}
	
	public void Unregister()
	{
		HasObject = false;
	}
	
	private IEnumerator SpawnObject()
	{
		mSpawning = true;
		
		// The wait lasts until at least 0.1 s has passed since the last spawn by any spawner.
		while (Time.timeSinceLevelLoad - sLastSpawnTime < MIN_SPAWN_DELAY) {
			yield return null;
		}
		
		// On other clients the coroutine just clears mSpawning; there HasObject changes only
		// through Register and Unregister.
		if (PhotonNetwork.isMasterClient) {
			sLastSpawnTime = Time.timeSinceLevelLoad;
			
			GameObject pref = Objects[Random.Range(0, Objects.Count)];
			// An empty Indices list yields item 0.
			int item = Indices.Count > 0 ? Indices[Random.Range(0, Indices.Count)] : 0;
			
			// The instantiation data carries this spawner's sibling index, so GetSpawner on each
			// client can find it, along with the item, a zero vector and the lifetime.
			PhotonNetwork.InstantiateSceneObject(pref.name, transform.position, Quaternion.identity, 0, new object[] {transform.GetSiblingIndex(), item, Vector3.zero, PowerupLifetime});
			HasObject = true;
		}
		
		mSpawning = false;
		
		yield return null;
	}
}
