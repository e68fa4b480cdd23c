using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A weapon in a character's hand. Each shot takes projectiles from the pool at the bullet anchor;
/// it fires at most once a fire period, and a weapon with ammo reloads for ReloadTime once empty.
/// Each level above the first adds LevelDamage percent of damage.
/// </summary>
public class Weapon : MonoBehaviour
{
    public enum WeaponType
    {
        Primary,
        Secondary,
    }

    [Serializable]
    public class WeaponConfig
    {
        /// <summary>
        /// Shots before a reload; 0 for a weapon that never reloads.
        /// </summary>
        public int Ammo;
        public bool Locked;
        public float Speed = 300;
        public float ReloadTime = 1.5f;
        public float FirePeriod = 0.3f;
        public float Damage = 10;
        public float LifeTime = 1;
        public float SplashDamage;
        public float StunTime;
        public int Bounces;
        /// <summary>
        /// Projectiles beside the first, spread over Spread degrees.
        /// </summary>
        public int AdditionalProjectiles;
        public float Spread = 10;
        /// <summary>
        /// Shots that follow the first, BurstPeriod apart.
        /// </summary>
        public int BurstCount;
        public float BurstPeriod = 0.05f;
        public float LevelDamage = 10;
    }

    public WeaponConfig Config = new WeaponConfig();
    public WeaponType Type;
    public RewardRarity Rarity;
    public Sprite WeaponSprite;
    public Sprite WeaponISOSprite;
    public GameObject Projectile;
    public GameObject BulletAnchor;
    public bool CompanionWeapon;
    public bool ProjectilesCanBeDelete;

    public List<GameObject> Projectiles = new List<GameObject>();

    /// <summary>
    /// Place in WeaponsManager.Weapons.
    /// </summary>
    public int Index;
    public int Level { get; set; }
    public int Ammo { get; private set; }
    public bool Reloading { get; private set; }
    public Character Owner { get; private set; }
    public float DamageMultiplier { get; set; }

    public bool IsReady
    {
        get { return !Reloading && Time.timeSinceLevelLoad - mLastFire >= GetFirePeriod(); }
    }

    float mLastFire = -100f;
    bool mIsMine;

    private void OnEnable()
    {
        Ammo = Config.Ammo;
        Reloading = false;
        DamageMultiplier = 1;
        if (Level < 1)
        {
            Level = 1;
        }
    }

    /// <summary>
    /// With main, the weapon is the one in the owner's hand; isMine marks shots of the local
    /// player.
    /// </summary>
    public void SetOwner(Character owner, bool main, bool isMine)
    {
        Owner = owner;
        mIsMine = isMine;
        CompanionWeapon = !main;
        mLastFire = -100f;
    }

    public float GetFirePeriod()
    {
        return Config.FirePeriod;
    }

    public void SetFireTime()
    {
        mLastFire = Time.timeSinceLevelLoad;
    }

    /// <summary>
    /// One shot from position in direction, stamped with the server time it was fired at.
    /// </summary>
    public void FireRPC(Vector3 position, Vector3 direction, int timestamp)
    {
        SetFireTime();
        StartCoroutine(Burst(position, direction, timestamp));

        if (Config.Ammo > 0 && --Ammo <= 0)
        {
            StartCoroutine(Reload());
        }
    }

    IEnumerator Burst(Vector3 position, Vector3 direction, int timestamp)
    {
        for (int shot = 0; shot <= Config.BurstCount; shot++)
        {
            if (shot > 0)
            {
                yield return new WaitForSeconds(Config.BurstPeriod);
                position = BulletAnchor.transform.position;
            }

            int count = Config.AdditionalProjectiles + 1;
            for (int i = 0; i < count; i++)
            {
                float angle = count == 1 ? 0 : -Config.Spread / 2 + Config.Spread * i / (count - 1);
                Launch(position, Quaternion.AngleAxis(angle, Vector3.up) * direction, timestamp);
            }
        }
    }

    void Launch(Vector3 position, Vector3 direction, int timestamp)
    {
        GameObject go = PoolManager.Get.GetObject(Projectile);
        go.transform.position = position;
        direction.y = 0;

        Projectile p = go.GetComponent<Projectile>();
        p.Weapon = this;
        p.Owner = Owner;
        p.Team = Owner != null ? Owner.Team : -1;
        p.IsMine = mIsMine;
        p.PlayerViewId = Owner != null && Owner.MyPhotonView != null ? Owner.MyPhotonView.viewID : -1;
        p.Speed = Config.Speed;
        p.LifeTime = Config.LifeTime;
        p.Damage = Config.Damage * (1 + Config.LevelDamage * (Level - 1) / 100f) * DamageMultiplier;
        p.SplashDamage = Config.SplashDamage;
        p.StunTime = Config.StunTime;
        p.Bounces = Config.Bounces;
        p.LaunchTime = timestamp;
        p.Init(direction.normalized);

        if (ProjectilesCanBeDelete)
        {
            Projectiles.Add(go);
        }
    }

    IEnumerator Reload()
    {
        Reloading = true;
        yield return new WaitForSeconds(Config.ReloadTime);
        Ammo = Config.Ammo;
        Reloading = false;
    }

    /// <summary>
    /// A weapon shown in a menu plays none of its effects.
    /// </summary>
    public void RemoveParticleEffects()
    {
        foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>(true))
        {
            particles.Stop();
            particles.gameObject.SetActive(false);
        }
    }
}
