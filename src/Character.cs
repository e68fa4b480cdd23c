using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of everything that has HP and a team in the arena: players, bots, enemies and
/// destructibles. Hits take HP away; at 0 the character is killed, may drop a pickup, and its owner
/// removes it from the room.
/// </summary>
public class Character : MonoBehaviour
{
    /// <summary>
    /// Minimum time between two contact hits.
    /// </summary>
    public const float COLLISION_PERIOD = 0.5f;

    public float MaxHP = 100;
    public float MoveSpeed = 50;
    public int Team;
    public bool IsBoss;
    /// <summary>
    /// Chance, from 0 to 1, of dropping one of Game.PowerUps when killed.
    /// </summary>
    public float DropChance;
    public GameObject DeathFx;
    public float DeathFxOffset;
    /// <summary>
    /// Follows the character and faces the camera; markers are put under it.
    /// </summary>
    public Transform Billboard;
    public LifeBar LifeIngame;

    public float HP { get; protected set; }
    public bool Immune { get; set; }
    public bool Stunned { get; protected set; }
    public PhotonView MyPhotonView { get; private set; }

    protected float mCurrentMaxHp;
    protected Rigidbody mRigidBody;
    protected Quaternion mTargetRotation;
    protected Weapon mWeapon;

    private float mStunTimer;
    private Collider[] mColliders;

    protected virtual void Awake()
    {
        MyPhotonView = GetComponent<PhotonView>();
        mRigidBody = GetComponent<Rigidbody>();
        mColliders = GetComponentsInChildren<Collider>(true);
        mCurrentMaxHp = MaxHP;
        HP = MaxHP;
        mTargetRotation = transform.rotation;
    }

    protected virtual void Update()
    {
        if (mStunTimer > 0)
        {
            mStunTimer -= Time.deltaTime;
            if (mStunTimer <= 0)
            {
                Stunned = false;
            }
        }
    }

    protected virtual void OnDestroy()
    {
    }

    /// <summary>
    /// Takes damage from an attacker, null for the arena itself. The bump pushes the character,
    /// and a stun keeps it from acting for that many seconds.
    /// </summary>
    public virtual void Hit(Character attacker, float damage, Vector3 bump, float stun = 0f)
    {
        if (HP <= 0 || Immune)
        {
            return;
        }

        HP = Mathf.Max(0, HP - damage);
        PlayHitSound();

        if (mRigidBody != null && bump != Vector3.zero)
        {
            mRigidBody.AddForce(bump, ForceMode.VelocityChange);
        }

        if (stun > 0)
        {
            Stunned = true;
            mStunTimer = Mathf.Max(mStunTimer, stun);
        }

        if (HP <= 0)
        {
            Kill(ChoosePowerUp());
        }
    }

    string ChoosePowerUp()
    {
        if (Game.Get == null || Game.Get.PowerUps == null || Game.Get.PowerUps.Count == 0 || UnityEngine.Random.value >= DropChance)
        {
            return string.Empty;
        }
        return Game.Get.PowerUps[UnityEngine.Random.Range(0, Game.Get.PowerUps.Count)];
    }

    /// <summary>
    /// Death: its sound and effect, the pickup it drops (the master client spawns it), and the
    /// owner takes it out of the room.
    /// </summary>
    public virtual void Kill(string powerUpToDrop)
    {
        PlayDeath(powerUpToDrop);

        if (MyPhotonView == null)
        {
            Destroy(gameObject);
        }
        else if (MyPhotonView.isMine)
        {
            PhotonNetwork.Destroy(gameObject);
        }
    }

    protected void PlayDeath(string powerUpToDrop)
    {
        HP = 0;
        PlayDeathSound();

        if (DeathFx != null)
        {
            GameObject fx = PoolManager.Get.GetObject(DeathFx);
            fx.transform.position = transform.position + DeathFxOffset * Vector3.up;
        }

        if (!string.IsNullOrEmpty(powerUpToDrop) && PhotonNetwork.isMasterClient)
        {
            Vector3 pos = transform.position;
            pos.y = 0;
            PhotonNetwork.InstantiateSceneObject(powerUpToDrop, pos, Quaternion.identity, 0, new object[] { -1 });
        }
    }

    /// <summary>
    /// Keeps the character from acting for a while.
    /// </summary>
    public virtual void Sleep(float sleepDuration)
    {
        Stunned = true;
        mStunTimer = Mathf.Max(mStunTimer, sleepDuration);
        Stop();
    }

    public virtual void Stop()
    {
        if (mRigidBody != null)
        {
            mRigidBody.velocity = Vector3.zero;
        }
    }

    protected virtual void PlayDeathSound()
    {
    }

    protected virtual void PlayHitSound()
    {
    }

    public void DisableColliders(bool disable)
    {
        foreach (Collider c in mColliders)
        {
            if (c != null)
            {
                c.enabled = !disable;
            }
        }
    }

    /// <summary>
    /// Lifts the character up to maxHeight, lets it fall back, then hurts it and puts it to
    /// sleep.
    /// </summary>
    [PunRPC]
    public void Abduct(float damage, float upSpeed, float downAcceleration, float maxHeight, float sleepDuration)
    {
        StartCoroutine(Abduction(damage, upSpeed, downAcceleration, maxHeight, sleepDuration));
    }

    IEnumerator Abduction(float damage, float upSpeed, float downAcceleration, float maxHeight, float sleepDuration)
    {
        Stop();
        Vector3 pos = transform.position;
        float ground = pos.y;
        while (pos.y < ground + maxHeight)
        {
            pos.y = Mathf.Min(ground + maxHeight, pos.y + upSpeed * Time.deltaTime);
            transform.position = pos;
            yield return null;
        }

        float speed = 0;
        while (pos.y > ground)
        {
            speed += downAcceleration * Time.deltaTime;
            pos.y = Mathf.Max(ground, pos.y - speed * Time.deltaTime);
            transform.position = pos;
            yield return null;
        }

        Immune = false;
        if (MyPhotonView == null || MyPhotonView.isMine)
        {
            Hit(null, damage, Vector3.zero);
            if (HP > 0)
            {
                Sleep(sleepDuration);
            }
        }
    }

    /// <summary>
    /// Sorts nearest first; missing entries go last.
    /// </summary>
    public static void SortByDistance<T>(Vector3 position, T[] items) where T : Component
    {
        Array.Sort(items, (a, b) => Distance(position, a).CompareTo(Distance(position, b)));
    }

    static float Distance(Vector3 position, Component c)
    {
        return c == null ? float.MaxValue : (c.transform.position - position).sqrMagnitude;
    }

    /// <summary>
    /// A random point on the circle of this radius around the origin, on the ground plane.
    /// </summary>
    public static Vector3 GetRandomCirclePos(int radius)
    {
        float angle = UnityEngine.Random.Range(0f, 2 * Mathf.PI);
        return new Vector3(Mathf.Cos(angle) * radius, 0, Mathf.Sin(angle) * radius);
    }
}
