/*
 * Perk that places an optional pooled effect at its position. On the master client it then waits
 * Delay seconds, network-spawns SpawnCount scene objects evenly around a ring, and destroys
 * itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnPerk : Perk
{
    public Weapon Weapon { get; set; }
    public float FxHeight;
    public GameObject Fx;
    public float Delay;

    public GameObject ObjectToSpawn;
    public int SpawnCount;
    public float SpawnDistance;

    public override void Init(PlayerController player, Vector3 startPos, Vector3 endPos)
    {
        if (Fx != null)
        {
            GameObject go = PoolManager.Get.GetObject(Fx);
            go.transform.position = transform.position + FxHeight * transform.up;
        }

        if (PhotonNetwork.isMasterClient)
        {
            StartCoroutine(Activate());
        }
    }

    IEnumerator Activate()
    {
        yield return new WaitForSeconds(Delay);

        for (int i = 0; i < SpawnCount; ++i)
        {
            Vector3 direction = Vector3.zero;
            // Angles split the circle evenly: with SpawnCount 4, the directions are +X, +Z, −X and
            // −Z at SpawnDistance.
            float angle = 2 * Mathf.PI * i / SpawnCount;
            direction.x = Mathf.Cos(angle);
            direction.z = Mathf.Sin(angle);

            Vector3 pos = transform.position;
            // Spawn points are flattened to y = 0 whatever the perk's height.
            pos.y = 0;
            pos += SpawnDistance * direction;

            // The outward direction is passed as instantiation data for the spawned object.
            PhotonNetwork.InstantiateSceneObject(ObjectToSpawn.name, pos, Quaternion.identity, 0, new object[] { direction });

            // Spawns one object per frame.
            yield return null;
        }

        // Reached only on the master client, since the coroutine is started only there.
        Destroy(gameObject);
    }
}
