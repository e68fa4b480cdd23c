/*
 * Auto-aim volley: the player stops and turns immune, and on the local copy it also gets a heavy
 * rigidbody and blocked input. AimAndFire swaps in a pooled weapon and marks the nearest enemies.
 * It then turns the player toward them one by one and fires up to Bullets shots, spending any left
 * over in random directions. Afterwards it undoes the player changes, restores the weapon,
 * releases the markers and pools the perk. PlayHitFx delivers each hit's damage after HitDelay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PerkCowboy : Perk
{
    public float DestroyTime = 1.0f;
    public float ChargeTime = 0.5f;
    public float TimeBetweenShots = 0.1f;
    public int Bullets = 6;
    public float Damage = 50.0f;
    public float DetectionRadius = 150.0f;
    public float HitDelay;
    public GameObject Weapon;
    public GameObject HitFx;
    public GameObject SpawnGunFx;
    public GameObject BulletFx;
    public GameObject CowboyTarget;

    private PlayerController mPlayer;
    private Weapon mWeapon;
    private List<GameObject> mTargets = new List<GameObject>();
    private float mPlayerMass;
    private Rigidbody mRigidBody;

    public override void Init(PlayerController player, Vector3 startPos, Vector3 endPos)
    {
        mPlayer = player;
        mPlayer.Stop();
        mPlayer.Immune = true;
        if (IsLocal)
        {
            mRigidBody = mPlayer.GetComponent<Rigidbody>();
            mPlayerMass = mRigidBody.mass;
            // The original mass is saved so the end of AimAndFire can restore it; the large mass
            // keeps the player from being pushed during the volley.
            mRigidBody.mass = 1000;
            Game.Get.InputBlocked = true;
        }        
        StartCoroutine(AimAndFire());
    }

    /// <summary>
    /// Releases target markers even if the perk goes away mid-volley; a finished volley releases
    /// them before the perk goes back to the pool.
    /// </summary>
    private void OnDestroy()
    {
        ClearTargets();
    }

    private IEnumerator AimAndFire()
    {
        var spawnGun = PoolManager.Get.GetObject(SpawnGunFx);
        var spawnGunTransform = spawnGun.transform;
        spawnGunTransform.parent = mPlayer.WeaponAnchor;
        spawnGunTransform.localPosition = Vector3.zero;
        LoadWeapon();
        // Sorted once by distance before any shot, so markers and shots go to the nearest enemies
        // first.
        Collider[] enemies = Physics.OverlapSphere(transform.position, DetectionRadius, (int)Layers.Enemies, QueryTriggerInteraction.Ignore);
        Character.SortByDistance(transform.position, enemies);

        // At most Bullets markers are placed, one for each enemy that has a Character component.
        for (int i = 0; i < enemies.Length && i < Bullets; i++)
        {
            var enemy = enemies[i].GetComponent<Character>();
            if (enemy)
            {
                var target = PoolManager.Get.GetObject(CowboyTarget);
                var targetTransform = target.GetComponent<RectTransform>();
                targetTransform.SetParent(enemy.Billboard);
                targetTransform.localPosition = Vector3.zero;
                targetTransform.localRotation = Quaternion.identity;
                mTargets.Add(target);
            }
        }

        int bulletsShots = 0;
        int index = 0;
        int nullCount = 0;
        // Cycles through the enemy list with wrap-around, so with 2 enemies and 6 bullets the
        // shots go 0, 1, 0, 1, 0, 1; an empty list skips this loop.
        while (index < enemies.Length && bulletsShots < Bullets)
        {
            float aimTime = Time.timeSinceLevelLoad;
            Collider enemy = enemies[index];
            if (enemy == null)
            {
                nullCount++;
                // nullCount is never reset, so the loop ends once destroyed enemies have been met
                // enemies.Length times in total, even across several passes.
                if (nullCount == enemies.Length)
                {
                    break;
                }
                index++;
                index %= enemies.Length;
                continue;
            }
            float ratio = 0.0f;
            Vector3 targetPos = enemies[index].transform.position;
            // The aim point is taken once and flattened to the ground, so a moving enemy is aimed
            // at where it stood when aiming began.
            targetPos.y = 0.0f;
            while (ratio < 1.0f && enemy != null)
            {
                ratio = (Time.timeSinceLevelLoad - aimTime) / TimeBetweenShots;
                Quaternion targetRotation = Quaternion.LookRotation((targetPos - mPlayer.transform.position).normalized);
                // Lerping from the current rotation each frame with a rising ratio eases the turn
                // and reaches the target rotation when ratio hits 1.
                mPlayer.transform.rotation = Quaternion.Lerp(mPlayer.transform.rotation, targetRotation, ratio);
                yield return null;
            }
            if (enemy == null)
            {
                nullCount++;
                if (nullCount == enemies.Length)
                {
                    break;
                }
                index++;
                index %= enemies.Length;
                continue;
            }
            mPlayer.transform.LookAt(targetPos);
            int time = PhotonNetwork.ServerTimestamp;
            mWeapon.FireRPC(mWeapon.BulletAnchor.transform.position, transform.forward, time);
            // Damage comes later from PlayHitFx, which checks that the enemy still exists after
            // HitDelay.
            StartCoroutine(PlayHitFx(enemies[index].GetComponent<Character>(), targetPos));
            GameObject bulletFx = PoolManager.Get.GetObject(BulletFx);
            bulletFx.transform.position = mPlayer.Weapon.BulletAnchor.transform.position;
            Vector3 lookAtPos = targetPos + bulletFx.transform.position.y * Vector3.up;
            bulletFx.transform.LookAt(lookAtPos);
            bulletsShots++;
            index++;
            index %= enemies.Length;          
        }

        // Shots not spent on enemies are fired as bullet effects in random directions, with no hit
        // and no damage.
        while (bulletsShots < Bullets)
        {
            float aimTime = Time.timeSinceLevelLoad;
            float ratio = 0.0f;
            Vector3 randomDir = Character.GetRandomCirclePos(1);
            while (ratio < 1.0f)
            {
                ratio = (Time.timeSinceLevelLoad - aimTime) / TimeBetweenShots;
                Quaternion targetRotation = Quaternion.LookRotation(randomDir);
                // Stops if the player object was destroyed during the turn.
                if (mPlayer == null)
                {
                    yield break;
                }
                mPlayer.transform.rotation = Quaternion.Lerp(mPlayer.transform.rotation, targetRotation, ratio);
                yield return null;
            }
            GameObject bulletFx = PoolManager.Get.GetObject(BulletFx);
            bulletFx.transform.position = mPlayer.Weapon.BulletAnchor.transform.position;
            Vector3 lookAtPos = bulletFx.transform.position + mPlayer.Weapon.transform.forward;
            bulletFx.transform.LookAt(lookAtPos);
            bulletsShots++;
        }

        yield return new WaitForSeconds(DestroyTime);
        var spawnGunEnd = PoolManager.Get.GetObject(SpawnGunFx);
        var spawnGunEndTransform = spawnGunEnd.transform;
        spawnGunEndTransform.parent = mPlayer.WeaponAnchor;
        spawnGunEndTransform.localPosition = Vector3.zero;
        if (IsLocal)
        {
            // Only the local copy changed mass and input in Init, so only it restores them.
            mRigidBody.mass = mPlayerMass;
            Game.Get.InputBlocked = false;
        }        
        mPlayer.Immune = false;

        RestoreWeapon();
        yield return new WaitForSeconds(DestroyTime);
        ClearTargets();
        PoolManager.Get.Release(gameObject);
    }

    private IEnumerator PlayHitFx(Character enemy, Vector3 pos)
    {
        yield return new WaitForSeconds(HitDelay);
        if (enemy == null)
        {
            yield break;
        }
        if (IsLocal)
        {
            // Only the local copy deals damage; every copy shows the hit effect.
            enemy.Hit(mPlayer, Damage, Vector3.zero, 0.0f);
        }     
        var hitFx = PoolManager.Get.GetObject(HitFx);
        hitFx.transform.position = enemy.transform.position; 
    }

    private void LoadWeapon()
    {
        mPlayer.HideWeapon(true);
        var weapon = PoolManager.Get.GetObject(Weapon);
        weapon.transform.parent = mPlayer.WeaponAnchor;
        weapon.transform.localPosition = Vector3.zero;
        weapon.transform.localRotation = Quaternion.identity;
        weapon.transform.localScale = Vector3.one;
        mWeapon = weapon.GetComponent<Weapon>();
        // mWeapon is the pooled weapon; RestoreWeapon releases it and shows the player's own
        // weapon again.
        mWeapon.SetOwner(mPlayer, false, false);
    }

    private void RestoreWeapon()
    {
        PoolManager.Get.Release(mWeapon.gameObject);
        mPlayer.HideWeapon(false);
    }

    private void ClearTargets()
    {
        for (int i = 0; i < mTargets.Count; i++)
        {
            // Markers already destroyed are skipped; the list is emptied either way.
            if (mTargets[i] != null)
            {
                PoolManager.Get.Release(mTargets[i]);
            }
        }
        mTargets.Clear();
    }
}
