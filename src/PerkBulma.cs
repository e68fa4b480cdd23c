/*
 * Healing zone laid on the ground at the throw end. Trigger callbacks keep a list of the players
 * inside, and on the local copy Update heals them every TickLength seconds through an RPC.
 * DestroySelf plays the "Sleep" animation after LifeTime and destroys the object DestroyTime
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PerkBulma : Perk
{
    public Animator PerkAnimation;
    public float LifeTime = 3.0f;
    public float HealAmount = 5.0f;
    public float TickLength = 1.0f;
    public float Size = 100.0f;
    public float DestroyTime = 0.35f;

    private List<PlayerController> mTargets = new List<PlayerController>();
    private float mTimer;

    private void Update()
    {
        if (!IsLocal)
        {
            return;
        }
        mTimer += Time.deltaTime;
        if (mTimer > TickLength)
        {
            // Resetting to zero rather than subtracting drops any time past the tick, so ticks run
            // slightly longer than TickLength.
            mTimer = 0.0f;
            Heal();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        var player = other.GetComponent<PlayerController>();
        if (player && !mTargets.Contains(player))
        {
            mTargets.Add(player);
        }
    }

    private void OnTriggerStay(Collider other)
    {
        var player = other.GetComponent<PlayerController>();
        // Stay also adds, so a player overlapping the box but absent from the list is picked up on
        // the next physics step.
        if (player && !mTargets.Contains(player))
        {
            mTargets.Add(player);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        var player = other.GetComponent<PlayerController>();
        if (player && mTargets.Contains(player))
        {
            mTargets.Remove(player);
        }
    }

    public override void Init(PlayerController player, Vector3 startPos, Vector3 endPos)
    {
        endPos.y = 0.0f;
        transform.position = endPos;
        var collider = GetComponent<BoxCollider>();
        collider.size = new Vector3(Size, 1, Size);
        StartCoroutine(DestroySelf());
    }

    private void Heal()
    {
        for (int i = 0; i < mTargets.Count; i++)
        {
            var player = mTargets[i];
            if (!player)
            {
                // Players destroyed since entering are removed; i-- keeps the loop from skipping
                // the next entry.
                mTargets.Remove(player);
                i--;
            }
            else if (!player.IsFullHP && player.State == PlayerController.PlayerState.Alive)
            {
                player.MyPhotonView.RPC("UpdatePlayerHP", PhotonTargets.AllViaServer, HealAmount, Vector3.zero, -1);
            }
        }
    }

    private IEnumerator DestroySelf()
    {
        yield return new WaitForSeconds(LifeTime);
        PerkAnimation.SetTrigger("Sleep");
        yield return new WaitForSeconds(DestroyTime);
        Destroy(gameObject);
    }
}
