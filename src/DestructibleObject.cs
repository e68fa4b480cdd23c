using UnityEngine;

/// <summary>
/// A crate or target of the arena: projectiles and bombs break it like any character, and it may
/// drop a pickup. A broken one is switched off, and its owner removes it later.
/// </summary>
public class DestructibleObject : Character
{
    public float RemoveDelay = 1f;

    public override void Kill(string powerUpToDrop)
    {
        PlayDeath(powerUpToDrop);
        gameObject.SetActive(false);
        if (MyPhotonView == null || MyPhotonView.isMine)
        {
            Destroy(gameObject, RemoveDelay);
        }
    }
}
