/*
 * Moves a pooled projectile by hand each frame instead of through physics, bending its height
 * toward TargetHeight. It ends by lifetime, by reaching the terrain distance found with a raycast,
 * or by a trigger hit. Init must run after the projectile is taken from the pool, and LaunchTime,
 * when set, adds catch-up time that Update spends over later frames. A hit is applied only on the
 * shooter's client for player shots, or otherwise on the victim's client. Explode spawns effects
 * and an optional Bomb carrying the owner and SplashDamage, then returns the object to the pool.
 */
using UnityEngine;

using System.Collections.Generic;

public class Projectile : MonoBehaviour
{
    /// <summary>
    /// Defaults for GetHeight: the vertical drift per unit travelled is VerticalSpeed times the gap
    /// to TargetHeight, divided by 100.
    /// </summary>
    public static float VerticalSpeed = 3.0f;
    public static float TargetHeight = 13.0f;

    public int PlayerViewId { get; set; }
    public GameObject SpawnOnDestroy;
    public bool SpawnOnTarget;
    public GameObject ExplosionFx;
    public string ExplosionSfx;

    public float RotationSpeed = 1.0f;
    public int Bounces { get; set; }
    public float BumpSpeed;
    public int Team;
    public bool GoThroughEnemies;
    public Weapon Weapon { get; set; }

    public float Speed { get; set; }
    public float LifeTime { get; set; }
    public float Damage { get; set; }
    public float SplashDamage { get; set; }
    public float StunTime { get; set; }
    public bool DestroyedByPlayer;
    public bool IsMine { get; set; }
    public string BounceSfx { get; set; }

    public Character Owner { get; set; }

    /// <summary>
    /// Converts the server-clock delay since launch from milliseconds to seconds. Example: a launch
    /// 200 ms ago leaves 0.2 s to catch up.
    /// </summary>
    public int LaunchTime
    {
        set
        {
            mTimeDiff = (PhotonNetwork.ServerTimestamp - value) / 1000.0f;
            mTimeLeft = mTimeDiff;
        }
    }

    protected float mLifeTimer;
    protected Vector3 mDirection;

    /// <summary>
    /// Characters already hit, so that a lingering overlap damages each of them once; a bounce
    /// clears the list.
    /// </summary>
    private List<Character> mCharacters = new List<Character>();
    private bool mHit;
    private float mTimeDiff;
    private float mTimeLeft;
    private Vector3 mLastBouncePos;
    private bool mExploded;
    private Vector3 mTargetPos;
    private bool mHitTarget;
    private int mLastFrame;
    private int mBounces;
    private TrailRenderer mTrail;
    private EnergyBall mEnergyBall;
    /// <summary>
    /// Distance travelled since Init or the last bounce. It is compared with mMaxDistance, which is
    /// the terrain distance found by raycast, or 1000 when none is found.
    /// </summary>
    private float mCurrentDistance;
    private float mMaxDistance;

    //- UNITY ------------------------------------------------------------------
    void Awake()
    {
        mTrail = GetComponent<TrailRenderer>();
        mEnergyBall = GetComponent<EnergyBall>();
    }

    void OnEnable()
    {
        transform.parent = Game.Get.ProjectilesRoot;
    }

    void OnDisable()
    {
        if(mTrail != null)
        {
            mTrail.Clear();
        }
    }

    void Update()
    {
        float time = 0.0f;

        // Example: 0.2 s to catch up, a deltaTime of 0.016 and a correction time of 0.5 add 0.032
        // s per frame, so the backlog is gone after about seven frames.
        if(mTimeLeft > 0.0f)
        {
            time = Mathf.Min(Time.deltaTime / Game.Get.ProjectileCorrectionTime, mTimeLeft);
            mTimeLeft -= time;
        }

        UpdatePosition(time);

        // Catch-up time also counts toward LifeTime.
        mLifeTimer += time + Time.deltaTime;

        if(mLifeTimer > LifeTime && !mExploded)
        {
            Explode();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // At most one trigger contact per frame is processed for this projectile; any others in
        // the same frame are dropped.
        if(mLastFrame == Time.frameCount)
        {
            return;
        }

        mLastFrame = Time.frameCount;

        if(mExploded)
        {
            return;
        }

        Character character = other.GetComponent<Character>();
        Projectile otherProjectile = other.GetComponent<Projectile>();

        if(character != null)
        {
            if(mCharacters.Contains(character))
            {
                return;
            }

            mCharacters.Add(character);

            if(Team != character.Team)
            {
                if(SpawnOnTarget)
                {
                    mHitTarget = true;
                    mTargetPos = character.transform.position;
                }

                // Player shots deal damage, with knockback along the flight direction, only on the
                // shooter's own client.
                if(Owner is PlayerController && Owner.MyPhotonView.isMine)
                {
                    Vector3 hitSpeed = BumpSpeed * mDirection;
                    character.Hit(Owner, Damage, hitSpeed, StunTime);

                    // Add hits record for sharpness quest reward (except companion shots)
                    if( !Weapon.CompanionWeapon && Game.Get.MyPlayer != null && Owner == Game.Get.MyPlayer )
                    {
                        Game.Get.MyPlayer.AddHit(character,Damage,Weapon.Index);
                    }

                }
                else if (!(Weapon.Owner is PlayerController) && character.MyPhotonView.isMine)
                {
                    // Can receive projectile from a sentry, but not from another remote player
                    character.Hit(Owner, Damage, Vector3.zero, StunTime);
                }

                // A remaining bounce is spent instead of exploding. Against a character that is
                // not a DestructibleObject, the reflected direction is reversed.
                if(mBounces > 0)
                {
                    Bounce(!(character is DestructibleObject));
                }
                else if(!GoThroughEnemies )
                {
                    Explode();
                }
            }
        }
        else if(otherProjectile != null || other.GetComponent<Bomb>() != null)
        {
            // A projectile flagged DestroyedByPlayer is shot down only by an enemy-team
            // projectile. Touching a Bomb has no effect here.
            if(DestroyedByPlayer && otherProjectile != null && otherProjectile.Team != Team)
            {
                Explode();
            }
        }
    }

    public void Explode()
    {
        mExploded = true;

        if(ExplosionFx != null)
        {
            GameObject explosion = PoolManager.Get.GetObject(ExplosionFx);
            explosion.transform.position = transform.position;
        }

        if(ExplosionSfx != string.Empty)
        {
            Sound.Get.Play3D(ExplosionSfx, transform.position);
        }

        if(SpawnOnDestroy != null)
        {
            // With SpawnOnTarget, the object spawns only if a character was hit, at that
            // character's position at the moment of the hit.
            if(!SpawnOnTarget || mHitTarget)
            {
                GameObject spawnedObj = PoolManager.Get.GetObject(SpawnOnDestroy);

                if(SpawnOnTarget)
                {
                    spawnedObj.transform.position = mTargetPos;
                }
                else
                {
                    spawnedObj.transform.position = transform.position;
                }

                // Every Behaviour on the spawned object is enabled, and a Bomb first receives the
                // owner, SplashDamage and weapon.
                Behaviour[] behaviours = spawnedObj.GetComponents<Behaviour>();

                for(int i = 0; i < behaviours.Length; ++i)
                {
                    Behaviour behaviour = behaviours[i];

                    if(behaviour is Bomb)
                    {
                        Bomb bomb = (Bomb)behaviour;
                        bomb.Owner = Owner;
                        bomb.Damage = SplashDamage;
                        bomb.Weapon = Weapon;
                    }

                    behaviour.enabled = true;
                }
            }
        }

        if(Weapon.ProjectilesCanBeDelete)
        {
            Weapon.Projectiles.Remove(gameObject);
        }

        if(mEnergyBall != null)
        {
            mEnergyBall.Clean();
        }

        PoolManager.Get.Release(gameObject);
    }

    /// <summary>
    /// Must be called for every shot, because the pooled object keeps the fields of its previous
    /// shot.
    /// </summary>
    public virtual void Init(Vector3 direction)
    {

        if(mEnergyBall != null)
        {
            mEnergyBall.Init();
        }

        mCurrentDistance = 0.0f;
        mMaxDistance = 1000.0f;

        mHitTarget = false;
        mBounces = Bounces;
        // Infinity ensures the first bounce never counts as too close to a previous one.
        mLastBouncePos = Vector3.positiveInfinity;

        mCharacters.Clear();
        mExploded = false;
        mLifeTimer = 0.0f;
        mDirection = direction;

        transform.LookAt(transform.position + direction);

        // Compute distance to the ground in case there is no obstacle
        RaycastHit hit;

        // Only terrain within 200 units is considered. Energy balls skip this check and keep the
        // 1000 limit.
        if(mEnergyBall == null && Physics.Raycast(transform.localPosition, mDirection, out hit, 200.0f, (int)Layers.Terrain))
        {
            mMaxDistance = (hit.point - transform.position).magnitude;
        }
    }

    protected virtual float GetHeight()
    {
        // Example with the defaults: at height 3 the drift is 3 × 10 / 100 = 0.3 up per unit
        // travelled; above height 13 it turns downward.
        return VerticalSpeed * (TargetHeight - transform.localPosition.y) / 100.0f;
    }

    protected virtual void UpdatePosition(float addTime)
    {
        float dist = (addTime + Time.deltaTime) * Speed;
        mCurrentDistance += dist;

        if(mCurrentDistance > mMaxDistance)
        {
            // Trims the step so the projectile stops exactly at mMaxDistance. Example: 48
            // travelled, a limit of 50 and a step of 5 give a final step of 2.
            dist = mMaxDistance - (mCurrentDistance - dist);
            transform.localPosition += dist * (mDirection + GetHeight() * Vector3.up);

            if(mBounces > 0)
            {
                Bounce(false);
            }
            else
            {
                Explode();
            }
        }
        else
        {
            transform.localPosition += dist * (mDirection + GetHeight() * Vector3.up);
        }
    }

    private void Bounce(bool oppositeDirection)
    {
        // cap the maximum number of bounce if they are too close to each other
        if((mLastBouncePos - transform.position).sqrMagnitude < 10.0f)
        {
            // A bounce closer than the square root of 10 (about 3.16 units) to the last one spends
            // no bounce; only the travel count restarts.
            mLastBouncePos = transform.position;
            mCurrentDistance = 0.0f;
            return;
        }

        mCharacters.Clear();

        PlayBounceSound();
        --mBounces;

        // Each bounce restarts the lifetime.
        mLifeTimer = 0.0f;

        RaycastHit hit;
        // Covers every layer except layer 11.
        int mask = ~ (1 << 11);

        // Casts from 10 units behind the projectile across 20 units to find the surface it is
        // touching. With no hit, the direction is unchanged.
        if(Physics.Raycast(transform.localPosition - 10.0f * mDirection, mDirection, out hit, 20.0f, mask))
        {
            Vector3 normal = hit.normal;
            Vector3 newDir = Vector3.Reflect(mDirection, normal);
            mDirection = newDir.normalized;

            if(oppositeDirection)
            {
                mDirection = - mDirection;
            }

            transform.LookAt(transform.position + mDirection);
            mLastBouncePos = transform.position;

            if(ExplosionFx != null)
            {
                GameObject explosion = PoolManager.Get.GetObject(ExplosionFx);
                explosion.transform.position = hit.point;
            }
        }

        mCurrentDistance = 0.0f;
        mMaxDistance = 1000.0f;

        // Compute distance to the ground in case there is no obstacle
        if(Physics.Raycast(transform.localPosition + 10.0f * mDirection, mDirection, out hit, 200.0f, (int)Layers.Terrain))
        {
            mMaxDistance = (hit.point - transform.position).magnitude;
        }
    }

    private void PlayBounceSound()
    {
        if(!string.IsNullOrEmpty(BounceSfx))
        {
            Sound.Get.Play3D(BounceSfx, transform.position);
        }
    }
}
