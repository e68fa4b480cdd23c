/*
 * Drives a networked or pooled pickup from spawn to removal. OnEnable reads the Photon
 * instantiation data (slot 0 spawner id, 1 weapon index, 2 drop direction, 3 lifetime override),
 * registers with that spawner and pushes the body out, while Update counts the lifetime down to
 * Destroy. A trigger touch by the locally owned player runs IsPickUpNeeded and then Pickup. Medals
 * and gems are settled on that client alone; every other type goes through the PunPickup RPC,
 * whose winning sender calls Activate, which broadcasts PickupAndPlayAnim to hand the pickup to
 * the player. SentPickup keeps one client from claiming the same pickup twice.
 */
using UnityEngine;


public class PowerUp : MonoBehaviour
{
    public static float DROP_FORCE = 1000f;

    [System.Flags]
    public enum Type
    {
        Shield = 1,
        Life = 2,
        Bomb = 4,
        DamageUp = 8,
        Weapon = 16,
        Medal = 64,
        Gems = 128,
        /// <summary>
        /// The combination of every listed flag, which sums to 223.
        /// </summary>
        All = 1 + 2 + 4 + 8 + 16 + 64 + 128
    }

    public PhotonView MyPhotonView { get; private set; }
    public string Sfx;
    public Type PowerUpType;
    public Sprite PowerUpSprite;
    public GameObject ObjectToInstantiate;
    /// <summary>
    /// Set on the first Pickup attempt and again in PunPickup, and cleared in OnEnable so that a
    /// reused object can be picked up again.
    /// </summary>
    public bool SentPickup { get; set; }
    public int Index { get; private set; }
    /// <summary>
    /// The default number of seconds before Destroy. Instantiation slot 3 can override it for each
    /// spawn, and a picked-up medal restarts from this value.
    /// </summary>
    public float LifeTime = 30.0f;
    public int Amount;

    private Rigidbody mRigidBody;
    private float mLifeTime;
    /// <summary>
    /// Together with the two fields below, this is a snapshot taken each FixedUpdate that
    /// OnCollisionEnter restores when a player bumps the body.
    /// </summary>
    private Vector3 mLastPosition;
    private Vector3 mLastVelocity;
    private Vector3 mLastAngularVelocity;
    /// <summary>
    /// The last non-trigger collider found in OnEnable, used to ignore collisions with players; the
    /// trigger colliders still detect pickups.
    /// </summary>
    private Collider mCollider;
    private GameObject mWeaponObject;
    public int Level { get; private set; }

    //- UNITY ------------------------------------------------------------------
    void Awake()
    {
        MyPhotonView = GetComponent<PhotonView>();
        mRigidBody = GetComponent<Rigidbody>();
    }

    void OnDisable()
    {
        // Undoes the Register call made in OnEnable. A negative spawner id means the pickup came
        // from no spawner.
        if(MyPhotonView != null)
        {
            int spawnerId = (int)MyPhotonView.instantiationData[0];

            if(spawnerId >= 0)
            {
                ObjectSpawner spawner = ObjectSpawner.GetSpawner(spawnerId);

                if(spawner != null)
                {
                    spawner.Unregister();
                }
            }
        }
    }

    void OnEnable()
    {
        if(MyPhotonView != null)
        {
            int spawnerId = (int)MyPhotonView.instantiationData[0];

            if(spawnerId >= 0)
            {
                // Any type other than the four mapped below is registered as Other.
                SpawnerObject objectType = SpawnerObject.Other;

                if(PowerUpType == Type.Weapon)
                {
                    objectType = SpawnerObject.Weapon;
                }
                else if(PowerUpType == Type.Life)
                {
                    objectType = SpawnerObject.Health;
                }
                else if(PowerUpType == Type.DamageUp)
                {
                    objectType = SpawnerObject.LaserSight;
                }
                else if(PowerUpType == Type.Shield)
                {
                    objectType = SpawnerObject.Shield;
                }

                ObjectSpawner.GetSpawner(spawnerId).Register(objectType);
            }
        }

        SentPickup = false;
        // Gravity and colliders are switched back on because OnTriggerEnter turns them off after a
        // pickup, and the object may return from a pool.
        mRigidBody.useGravity = true;

        Collider[] colliders = GetComponents<Collider>();

        // Every collider is re-enabled. If several are solid, the last one becomes mCollider.
        for(int i = 0; i < colliders.Length; ++i)
        {

            colliders[i].enabled = true;
            if(!colliders[i].isTrigger)
            {
                mCollider = colliders[i];
            }
        }

        transform.parent = Game.Get.PowerUpsRoot;
        mLifeTime = LifeTime;

        // Optional slots are read only when the data array is long enough; with fewer than four
        // entries the LifeTime default stays.
        if(MyPhotonView != null && MyPhotonView.instantiationData.Length > 3)
        {
            mLifeTime = (float)MyPhotonView.instantiationData[3];
        }

        if(PowerUpType == Type.Weapon && MyPhotonView != null && MyPhotonView.instantiationData.Length > 1)
        {
            Index = (int)MyPhotonView.instantiationData[1];
            LoadWeaponMesh();
        }

        // Example: DROP_FORCE 1000 and a direction of (0, 0.5, 0.5) apply a single force of (0,
        // 500, 500).
        if(MyPhotonView != null && MyPhotonView.instantiationData.Length > 2)
        {
            Vector3 dropDirection = ((Vector3)MyPhotonView.instantiationData[2]);
            Vector3 force = DROP_FORCE * dropDirection;
            mRigidBody.AddForce(force);
        }

        if(PowerUpType == Type.Medal)
        {
            Sound.Get.Play3D(SoundNames.OBJ_SPAWNPICKUPMEDALS, transform.position);
            GetComponent<Animation>().enabled = true;
        }
    }

    void Update()
    {
        mLifeTime -= Time.deltaTime;

        if(mLifeTime < 0.0f)
        {
            Destroy();
        }
    }

    void FixedUpdate()
    {
        mLastPosition = transform.position;
        mLastVelocity = mRigidBody.velocity;
        mLastAngularVelocity = mRigidBody.angularVelocity;
    }

    void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.CompareTag("Player"))
        {
            // Restoring the snapshot and ignoring this pair of colliders stops players from
            // pushing the pickup, while the trigger still fires on touch.
            transform.position = mLastPosition;
            mRigidBody.velocity = mLastVelocity;
            mRigidBody.angularVelocity = mLastAngularVelocity;

            Physics.IgnoreCollision(mCollider, collision.collider);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        PlayerController player = other.GetComponent<PlayerController>();

        // Only the client that owns the touching player acts, so one touch starts at most one
        // pickup request.
        if(player != null && player.MyPhotonView.isMine)
        {
            if(!IsPickUpNeeded(player))
            {
                return;
            }

            Pickup(player);
            // Colliders and gravity are turned off at once, so the pickup cannot be touched again
            // while the network result is pending.
            Collider[] colliders = GetComponents<Collider>();
            for(int i = 0; i < colliders.Length; ++i)
            {
                colliders[i].enabled = false;
            }
            mRigidBody.useGravity = false;
        }
    }

    /// <summary>
    /// Returns false to leave the pickup on the ground in three cases: Life when HP is full, Shield
    /// when the shield is undamaged, and Medal for a player whose IsIA is true. Every other type is
    /// always taken.
    /// </summary>
    private bool IsPickUpNeeded(PlayerController player)
    {
        switch(PowerUpType)
        {
            case Type.Life:
            {
                if(player.IsFullHP)
                {
                    return false;
                }
                break;
            }

            case Type.Shield:
            {
                if(!player.ShieldDamaged)
                {
                    return false;
                }
            }
            break;
            case Type.Medal:
            {
                if(player.IsIA)
                {
                    return false;
                }
            }
            break;
            default:
            break;
        }

        return true;
    }

    private void Pickup(PlayerController player)
    {
        // Stops this client from sending a second request before the object is disabled.
        if(SentPickup)
        {
            return;
        }

        SentPickup = true;

        if(PowerUpType == Type.Medal)
        {
            if(player.IsIA)
            {
                PoolManager.Get.Release(gameObject);
            }
            else
            {
                if(!string.IsNullOrEmpty(Sfx))
                {
                    Sound.Get.Play3D(Sfx, transform.position);
                }

                // Sent to all clients. Example: Amount 3 and an XpByMedal of 10 grant 30.
                player.MyPhotonView.RPC("AddBuddyXP", PhotonTargets.All, Amount * BuddyXp.Get.XpByMedal, false);

                // Builds the gauge UI under FollowPlayer and then moves the medal itself into the
                // gauge's first child. The lifetime is reset, so Update removes the medal LifeTime
                // seconds later.
                GameObject gaugeFill = Instantiate(ObjectToInstantiate);
                gaugeFill.GetComponent<ActivateDropMedalUI>().Init(gameObject, Amount);
                gaugeFill.transform.parent = FollowPlayer.Get.transform;
                gaugeFill.transform.position = Vector3.zero;
                gaugeFill.transform.localScale = Vector3.one;
                gaugeFill.transform.rotation = Quaternion.identity;

                GetComponent<Animation>().enabled = false;

                mLifeTime = LifeTime;
                transform.SetParent(gaugeFill.transform.GetChild(0));
                transform.position = Vector3.zero;
                transform.localScale = Vector3.one;
                transform.rotation = Quaternion.identity;
                for(int i=0; i<transform.childCount; ++i)
                {
                    transform.GetChild(i).rotation = Quaternion.identity;
                }
            }
        }
        else if(PowerUpType == Type.Gems)
        {
            if(!string.IsNullOrEmpty(Sfx))
            {
                    Sound.Get.Play3D(Sfx, transform.position);
                }
            // Gems need no RPC. The pickup is removed right away, through PhotonNetwork when this
            // client owns it or back to the pool when it is not networked.
            Destroy();
        }
        else
        {
            // AllViaServer gives every client, the sender included, the same order of PunPickup
            // calls, so competing claims resolve the same way everywhere.
            MyPhotonView.RPC("PunPickup", PhotonTargets.AllViaServer, Index, player.MyPhotonView.viewID);
        }
    }

    [PunRPC]
    void PunPickup(int index, int viewId, PhotonMessageInfo msgInfo)
    {
        Index = index;

        if(PowerUpType == Type.Bomb)
        {
            TriggerBomb(viewId);
            // Each client schedules Destroy, but only the owner's call removes the networked
            // object.
            Invoke("Destroy", 0.5f);
        }
        else if(SentPickup && msgInfo.sender.IsLocal && gameObject.activeSelf)
        {
            Activate(viewId);
        }
        else
        {
            // Just Destroy. The good player will do the job
        }

        // Deactivating the object runs OnDisable, which unregisters it from its spawner.
        SentPickup = true;
        gameObject.SetActive(false);
    }

    void LoadWeaponMesh()
    {
        mWeaponObject = PoolManager.Get.GetObject(WeaponsManager.Get.Weapons[Index]);
        Vector3 localWeaponPosition = mWeaponObject.transform.localPosition;
        mWeaponObject.transform.parent = transform.GetChild(0);
        mWeaponObject.transform.localScale = 1.5f * Vector3.one;
        // Example: a model at local (0, 2, 0) ends at (0, 13, 0), scaled by 1.5 and then lifted by
        // 10 units.
        mWeaponObject.transform.localPosition = 1.5f * localWeaponPosition + 10f * Vector3.up;

        Weapon weapon = mWeaponObject.GetComponent<Weapon>();
        weapon.BulletAnchor.GetComponent<LaserSight>().enabled = false;
        PowerUpSprite = weapon.WeaponSprite;
        Level = WeaponsManager.Get.GetWeaponLevel(Index);
    }

    /// <summary>
    /// Runs only on the client whose request won. It refreshes the weapon sprite from the prefab
    /// and broadcasts PickupAndPlayAnim.
    /// </summary>
    private void Activate(int viewId)
    {
        if(PowerUpType == Type.Weapon)
        {
            Weapon weapon = WeaponsManager.Get.Weapons[Index].GetComponent<Weapon>();
            PowerUpSprite = weapon.WeaponSprite;
        }

        MyPhotonView.RPC("PickupAndPlayAnim", PhotonTargets.AllViaServer, viewId);
    }

    [PunRPC]
    void PickupAndPlayAnim(int viewId)
    {
        if(!string.IsNullOrEmpty(Sfx))
        {
            Sound.Get.Play3D(Sfx, transform.position);
        }

        // Finds the player by Photon view id. If none matches, nothing is handed over, but Destroy
        // is still scheduled.
        for(int i = 0; i < Game.Get.Players.Count; ++i)
        {
            PlayerController tmpPlayer = Game.Get.Players[i];

            if(tmpPlayer.MyPhotonView.viewID == viewId)
            {
                tmpPlayer.PickUp(this);
                break;
            }
        }

        Invoke("Destroy", 0.5f);
    }

    /// <summary>
    /// Returns the weapon model to the pool, then removes the pickup. Networked pickups are removed
    /// only by their owner through PhotonNetwork.Destroy, and non-networked ones go back to the
    /// pool. A networked pickup owned by another client is left for that owner.
    /// </summary>
    void Destroy()
    {
        if(mWeaponObject != null)
        {
            PoolManager.Get.Release(mWeaponObject);
            mWeaponObject = null;
        }

        if(MyPhotonView != null)
        {
            if(MyPhotonView.isMine)
            {
                PhotonNetwork.Destroy(gameObject);
            }
        }
        else
        {
            PoolManager.Get.Release(gameObject);
        }
    }

    void TriggerBomb(int viewId)
    {
        // Stays null when no player has the given view id, and the bomb is then spawned without an
        // owner.
        PlayerController target = null;

        for(int i = 0; i < Game.Get.Players.Count; ++i)
        {
            if(Game.Get.Players[i].MyPhotonView.viewID == viewId)
            {
                target = Game.Get.Players[i];
                break;
            }
        }

        GameObject bomb = PoolManager.Get.GetObject(ObjectToInstantiate);
        bomb.transform.position = transform.position;
        Bomb b = bomb.GetComponent<Bomb>();
        b.Owner = target;
        b.enabled = true;
    }
}
