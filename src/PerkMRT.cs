/*
 * Spawns one pooled member for each Squad prefab at the player's position and facing, and starts
 * it with its index and the player. After LifeTime it calls Die on each member and returns the
 * perk to the pool.
 */
using System.Collections;
using UnityEngine;

public class PerkMRT : Perk
{
    public GameObject[] Squad;
    public float Range = 200.0f;
    public float LifeTime = 3.0f;

    public override void Init(PlayerController player, Vector3 startPos, Vector3 endPos)
    {
        endPos.y = 0.0f;
        GameObject[] squads = new GameObject[Squad.Length];
        for (int i = 0; i < Squad.Length; i++)
        {
            GameObject squad = PoolManager.Get.GetObject(Squad[i]);
            squads[i] = squad;
            squad.transform.position = player.transform.position;
            squad.transform.rotation = player.transform.rotation;
            // Each Squad prefab needs an MRTIA component.
            squad.GetComponent<MRTIA>().Init(i, player);
        }
        StartCoroutine(DestroySelf(squads));
    }

    private IEnumerator DestroySelf(GameObject[] squads)
    {
        yield return new WaitForSeconds(LifeTime);
        for (int i = 0; i < squads.Length; i++)
        {
            squads[i].GetComponent<MRTIA>().Die();
        }
        PoolManager.Get.Release(this.gameObject);
    }
}
