/*
 * Runs a pooled explosion as a trigger box that grows outward and hits whatever it touches.
 * OnEnable resets the box to a unit cube, plays sound and effects, may shake the camera, and
 * schedules activation after Delay. Once active, Update grows the box each frame and releases the
 * bomb when its width reaches Width. OnTriggerEnter sorts each trigger collider it touches into
 * one category and damages each character at most once per activation, using mTargets. ApplyEffect
 * and OnExplosionDone are virtual so subclasses can change the hit and the ending.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bomb : MonoBehaviour
{
    private static float SHAKECAM_DISTANCE = 75.0f;
    public float Width;
    public float PropagationSpeed;
    public float FxHeight;
    public GameObject Fx;
    public GameObject GroundFx;
    public bool DoNotShakeCam;

    public bool HitPlayer;
    public bool HitEnemies;
    public bool HitObjects;
    public bool DestroyProjectiles;
    public float Damage;
    public float Delay;
    public string Sfx;

    protected bool mActivated = false;
    protected BoxCollider mCollider;
    protected GameObject mFX;
    /// <summary>
    /// Characters already hit in this activation, so a target the growing box keeps overlapping is
    /// not damaged again; OnDisable clears it.
    /// </summary>
    protected List<Character> mTargets = new List<Character>();

    public Character Owner { get; set; }
    public Weapon Weapon { get; set; }

    void Awake()
    {
        mCollider = GetComponent<BoxCollider>();
    }
    void OnEnable()
    {
        // A pooled bomb keeps its grown collider size, so every enable restarts the blast from a
        // unit cube.
        mCollider.size = Vector3.one;
        if (!string.IsNullOrEmpty(Sfx))
        {
            Sound.Get.Play3D(Sfx, transform.position);
        }
        if (Fx != null)
        {
            mFX = PoolManager.Get.GetObject(Fx);
            mFX.transform.position = transform.position + FxHeight * transform.up;
        }
        if (GroundFx != null)
        {
            var g = PoolManager.Get.GetObject(GroundFx);
            var pos = transform.position;
            // The ground effect is flattened to world height zero whatever the bomb's own height.
            pos.y = 0.0f;
            g.transform.position = pos;
        }
        if (!DoNotShakeCam && Game.Get.MyPlayer != null)
        {
            // Squared distances are compared to skip a square root: the player shakes the camera
            // within 75 units, so inside 5625 squared.
            if ((Game.Get.MyPlayer.transform.position - transform.position).sqrMagnitude < SHAKECAM_DISTANCE * SHAKECAM_DISTANCE)
            {
                Camera.main.GetComponent<FollowPlayer>().shakeTime = 0.5f;
            }
        }
        // Activate is called by name after Delay seconds, so renaming it breaks this call; until
        // then Update returns early and the box stays at size one.
        Invoke("Activate", Delay);
    }

    void OnDisable()
    {
        mTargets.Clear();
        mActivated = false;
        enabled = false;
    }

    void Update()
    {
        if (!mActivated)
        {
            return;
        }

        var size = mCollider.size;

        // Example: Width 20 and PropagationSpeed 40 take (20 − 1) / 40 = 0.475 s after activation
        // to reach this check.
        if (size.x >= Width)
        {
            OnExplosionDone();
        }

        size.x += PropagationSpeed * Time.deltaTime;
        size.y = size.x;
        size.z = size.x;
        mCollider.size = size;
    }

    void OnTriggerEnter(Collider other)
    {
        // Only trigger colliders count, so a target needs a trigger volume to be hit.
        if (!other.isTrigger)
        {
            return;
        }

        // Categories are tried in this order and the first match returns, so a collider carrying
        // several components is treated as just one of them.
        if (HitObjects)
        {
            var targetObject = other.GetComponent<DestructibleObject>();
            if (targetObject != null)
            {
                ApplyEffectToNewTargets(targetObject);
                return;
            }
        }
        if (HitEnemies)
        {
            var targetEnemy = other.GetComponent<IAController>();
            if (targetEnemy != null)
            {
                ApplyEffectToNewTargets(targetEnemy);
                return;
            }
        }
        if (HitPlayer)
        {
            var targetPlayer = other.GetComponent<PlayerController>();
            if (targetPlayer != null)
            {
                ApplyEffectToNewTargets(targetPlayer);
                return;
            }
        }
        if (DestroyProjectiles)
        {
            var targetProjectile = other.GetComponent<Projectile>();
            if (targetProjectile != null)
            {
                PoolManager.Get.Release(targetProjectile.gameObject);
                return;
            }
        }
    }

    /// <summary>
    /// The Fx spawned in OnEnable is not released when the blast ends, only through this method.
    /// </summary>
    public void DestroyFx()
    {
        if (mFX != null)
        {
            PoolManager.Get.Release(mFX);
        }
    }

    private void Activate()
    {
        mActivated = true;
    }

    private void ApplyEffectToNewTargets(Character character)
    {
        if (mTargets.Contains(character))
        {
            return;
        }

        mTargets.Add(character);

        ApplyEffect(character);
    }

    protected virtual void ApplyEffect(Character character)
    {
        // Only the client whose photon view owns Owner calls Hit, and Owner never hits itself; the
        // vector and float arguments are zero.
        if (Owner != character && Owner.MyPhotonView.isMine)
        {
            character.Hit(Owner, Damage, Vector3.zero, 0.0f);
        }
    }

    protected virtual void OnExplosionDone()
    {
        PoolManager.Get.Release(gameObject);
    }
}
