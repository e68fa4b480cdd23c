// The prefabs that the editor would hold: the Photon prefabs (LobbyPlayer, _Player, the bots'
// enemies and the pickups, under their names as a Resources folder would), the weapons with their
// projectiles, and the menu's slots and rows, each in its plainest working form.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Build;

public static class Prefabs
{
    /// <summary>
    /// Filled by Register: holds the eight weapon prefabs in the order of sWeapons, so index 0 is
    /// the Pistol, which the Cowboy perk, the MRT unit and the Shooter enemy all reuse.
    /// </summary>
    public static List<GameObject> Weapons;
    public static List<Skin> Skins;
    public static GameObject Fx, Explosion, MedalGauge, LeaderboardSlot, AchievementSlot, FriendRow, TutorialStep, KilledBy;
    public static GameObject MenuMedal, MenuGem, MenuSkin;
    /// <summary>
    /// These are the names of four of the pickups that Pickup registers; WeaponPickup is registered
    /// as well but is not in this list.
    /// </summary>
    public static List<string> PowerUps = new List<string> { "Life", "Shield", "DamageUp", "Medal" };
    /// <summary>
    /// These are the two bot enemy prefabs, kept so other code can reach them directly as well as
    /// by their Photon name.
    /// </summary>
    public static GameObject Kamikaze, Shooter;

    /// <summary>
    /// Each row becomes one weapon: period goes to FirePeriod, damage to Damage, ammo to Ammo,
    /// extra to AdditionalProjectiles and speed to Speed. Only the Shotgun has extra projectiles
    /// (4).
    /// </summary>
    static readonly (string name, RewardRarity rarity, float period, float damage, int ammo, int extra, float speed)[] sWeapons =
    {
        ("Pistol", RewardRarity.Common, 0.35f, 12, 12, 0, 300),
        ("Uzi", RewardRarity.Common, 0.12f, 5, 30, 0, 320),
        ("Shotgun", RewardRarity.Common, 0.8f, 8, 6, 4, 280),
        ("Rifle", RewardRarity.Rare, 0.2f, 10, 25, 0, 350),
        ("Sniper", RewardRarity.Rare, 1.2f, 45, 5, 0, 500),
        ("Rocket", RewardRarity.Epic, 1.0f, 30, 4, 0, 220),
        ("Laser", RewardRarity.Epic, 0.15f, 9, 40, 0, 450),
        ("Minigun", RewardRarity.Legendary, 0.06f, 6, 80, 0, 380),
    };

    /// <summary>
    /// Order matters here: Fx comes first because most builders read it, Explosion precedes
    /// RocketShell, Weapons precedes the skins and the Shooter, and MedalGauge precedes the
    /// pickups.
    /// </summary>
    public static void Register()
    {
        // This is an empty object used as the shared hit, death and explosion effect by
        // projectiles, perks, enemies, the player and the tutorial target.
        Fx = Prefab("Fx", go => { });
        Explosion = Prefab("Explosion", go =>
        {
            go.AddComponent<BoxCollider>().isTrigger = true;
            Bomb bomb = go.AddComponent<Bomb>();
            bomb.Width = 30;
            bomb.PropagationSpeed = 120;
            bomb.HitEnemies = bomb.HitObjects = true;
            // The Bomb is disabled on the prefab itself.
            bomb.enabled = false;
        });

        GameObject bullet = Projectile("Bullet", null);
        // Only the rocket shell gets Explosion as its SpawnOnDestroy; the plain bullet gets null.
        GameObject rocket = Projectile("RocketShell", Explosion);
        Weapons = new List<GameObject>();
        foreach (var w in sWeapons)
        {
            // The rocket shell is chosen by an exact name match, so only the "Rocket" row gets it
            // and the other seven weapons share the one Bullet prefab.
            Weapons.Add(Weapon(w.name, w.rarity, w.name == "Rocket" ? rocket : bullet, c =>
            {
                c.FirePeriod = w.period;
                c.Damage = w.damage;
                c.Ammo = w.ammo;
                c.AdditionalProjectiles = w.extra;
                c.Speed = w.speed;
            }));
        }

        Skins = new List<Skin>
        {
            new Skin { Name = "Brambo", Rarity = RewardRarity.Common, Perk = Perk("PerkBrambo", 8, go =>
            {
                PerkBrambo perk = go.AddComponent<PerkBrambo>();
                // The perk's rocket prefab is created inside the perk builder.
                perk.Rocket = Prefab("BramboRocket", r => { });
                perk.Explosion = Fx;
            }) },
            new Skin { Name = "Cowboy", Rarity = RewardRarity.Common, Perk = Perk("PerkCowboy", 8, go =>
            {
                PerkCowboy perk = go.AddComponent<PerkCowboy>();
                // This is Weapons[0], the Pistol prefab, not a copy of it.
                perk.Weapon = Weapons[0];
                perk.HitFx = perk.SpawnGunFx = perk.BulletFx = Fx;
                perk.CowboyTarget = Prefab("CowboyTarget", t => t.AddComponent<RectTransform>());
            }) },
            new Skin { Name = "Bulma", Rarity = RewardRarity.Rare, Perk = Perk("PerkBulma", 10, go =>
            {
                go.AddComponent<BoxCollider>().isTrigger = true;
                go.AddComponent<PerkBulma>();
            }) },
            new Skin { Name = "MIB", Rarity = RewardRarity.Epic, Perk = Perk("PerkGrenade", 10, go =>
            {
                PerkGrenade perk = go.AddComponent<PerkGrenade>();
                perk.Speed = 2;
                perk.MinDistanceSpeed = 50;
                perk.HeightFactor = 0.3f;
                perk.ExplosionFX = Fx;
                perk.Bomb = Prefab("MIBBomb", b =>
                {
                    b.AddComponent<BoxCollider>().isTrigger = true;
                    PerkMIB mib = b.AddComponent<PerkMIB>();
                    mib.Width = 60;
                    mib.PropagationSpeed = 200;
                    mib.Damage = 20;
                    mib.HitEnemies = true;
                    mib.enabled = false;
                });
            }) },
            new Skin { Name = "MRT", Rarity = RewardRarity.Epic, Perk = Perk("PerkMRT", 12, go =>
            {
                GameObject unit = Prefab("MRTUnit", u =>
                {
                    Weapon w = u.AddComponent<Weapon>();
                    // This takes the Pistol's projectile, which is the shared Bullet prefab.
                    w.Projectile = Weapons[0].GetComponent<Weapon>().Projectile;
                    w.BulletAnchor = Go("BulletAnchor", u.transform, typeof(LineRenderer), typeof(LaserSight));
                    MRTIA ia = u.AddComponent<MRTIA>();
                    ia.Offset = 20;
                    ia.LegsAnimator = u.AddComponent<Animator>();
                    ia.Legs = Go("Legs", u.transform).transform;
                });
                // The squad holds the same unit prefab twice, giving two identical units.
                go.AddComponent<PerkMRT>().Squad = new[] { unit, unit };
            }) },
        };

        // Pickup reads MedalGauge, so it must be set before the Pickup calls. Every pickup gets it
        // as ObjectToInstantiate, not only the Medal one.
        MedalGauge = Prefab("MedalGauge", go =>
        {
            go.AddComponent<ActivateDropMedalUI>();
            Go("Gauge", go.transform);
        });

        Photon("LobbyPlayer", go => go.AddComponent<LobbyPlayer>());
        Photon("_Player", Player);
        // The last argument becomes PowerUp.Amount. Shield and WeaponPickup pass 0, while Life
        // gives 30, DamageUp 50 and Medal 5.
        Pickup("Life", PowerUp.Type.Life, 30);
        Pickup("Shield", PowerUp.Type.Shield, 0);
        Pickup("DamageUp", PowerUp.Type.DamageUp, 50);
        Pickup("WeaponPickup", PowerUp.Type.Weapon, 0);
        Pickup("Medal", PowerUp.Type.Medal, 5);
        Kamikaze = Photon("Kamikaze", go =>
        {
            KamikazeIA ia = Enemy<KamikazeIA>(go);
            ia.ExplodeDistance = 12;
            ia.HitRate = 1;
            ia.MoveSpeed = 40;
            ia.MaxHP = 30;
            ia.DropChance = 0.3f;
            ia.Score = 5;
        });
        Shooter = Photon("Shooter", go =>
        {
            FiringIA ia = Enemy<FiringIA>(go);
            // The Shooter carries a child instance of the Pistol prefab named "Weapon", raised to
            // height 13, the same height the player's WeaponAnchor uses.
            GameObject weapon = Object.Instantiate(Weapons[0], go.transform);
            weapon.name = "Weapon";
            weapon.transform.localPosition = new Vector3(0, 13, 0);
            ia.MoveSpeed = 30;
            ia.MaxHP = 50;
            ia.DropChance = 0.5f;
            ia.Score = 10;
        });

        Photon("TutorialTarget", go =>
        {
            go.layer = LayerMask.NameToLayer("Box");
            go.AddComponent<Rigidbody>().isKinematic = true;
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.center = new Vector3(0, 15, 0);
            box.size = new Vector3(16, 30, 16);
            box.isTrigger = true;
            DestructibleObject target = go.AddComponent<DestructibleObject>();
            target.MaxHP = 30;
            // Team 3 is the same team that Enemy<T> gives the bots.
            target.Team = 3;
            target.DeathFx = Fx;
        });

        MenuMedal = Prefab("MenuMedal", go => { });
        MenuGem = Prefab("MenuGem", go => { });
        MenuSkin = Prefab("MenuSkin", go =>
        {
            Go("Torso", go.transform, typeof(MeshFilter));
            Go("Legs", go.transform, typeof(MeshFilter));
        });

        LeaderboardSlot = Prefab("LeaderboardSlot", go =>
        {
            UILeaderboardSlot slot = go.AddComponent<UILeaderboardSlot>();
            slot.Rank = Tmp("Rank", go.transform);
            slot.PlayerName = Tmp("PlayerName", go.transform);
            slot.PlayerStatValue = Tmp("StatValue", go.transform);
            // The list order is Gold, Silver, Bronze, so index 0 is the first-place icon.
            slot.RankIcon = new List<GameObject> { Go("Gold", go.transform), Go("Silver", go.transform), Go("Bronze", go.transform) };
        });

        AchievementSlot = Prefab("AchievementSlot", go =>
        {
            UIAchievementSlot slot = go.AddComponent<UIAchievementSlot>();
            slot.Name = Text("Name", go.transform);
            slot.Desc = Text("Desc", go.transform);
            // ClaimReward is bound to this slot instance, so a click on Claim calls back into the
            // slot that owns the button.
            slot.ClaimButton = Button("Claim", go.transform, slot.ClaimReward).gameObject;
            slot.LevelIcons = new List<UILevelIcon> { Add<UILevelIcon>("Level1", go.transform), Add<UILevelIcon>("Level2", go.transform), Add<UILevelIcon>("Level3", go.transform) };
            slot.ProgressBar = Add<UIAchievementBar>("ProgressBar", go.transform);
            slot.Reward = Add<UIAchievementReward>("Reward", go.transform);
            // An icon and a value a kind of reward: what the slot's tier pays.
            slot.Reward.Rewards = new List<UIAchievementReward.AchievementReward>();
            // One icon is made per reward type, named after the type plus "Icon". Its value text
            // is a child of that icon, so adding an enum member adds a matching icon without
            // changing this code.
            foreach (UIAchievementReward.AcvRewardType type in System.Enum.GetValues(typeof(UIAchievementReward.AcvRewardType)))
            {
                Image icon = Add<Image>(type + "Icon", slot.Reward.transform);
                slot.Reward.Rewards.Add(new UIAchievementReward.AchievementReward { Type = type, Icon = icon, Value = Text(type.ToString(), icon.transform) });
            }
        });

        FriendRow = Prefab("FriendRow", go =>
        {
            // The friend row has no script of its own, only a Name text and an Action button as
            // children.
            Text("Name", go.transform);
            Add<Button>("Action", go.transform);
        });

        TutorialStep = Prefab("TutorialStep", go =>
        {
            UITutorialStep step = go.AddComponent<UITutorialStep>();
            step.Number = Tmp("Number", go.transform);
            step.Description = Tmp("Description", go.transform);
            step.CheckBox = Add<Image>("CheckBox", go.transform);
        });

        KilledBy = Prefab("KilledBy", go => Tmp("Text", go.transform));
    }

    /// <summary>
    /// This wraps a perk prefab with its name and cooldown. The skins use 8, 8, 10, 10 and 12.
    /// </summary>
    static PerkConfig Perk(string name, float cooldown, System.Action<GameObject> build)
    {
        return new PerkConfig { Name = name, Prefab = Prefab(name, build), Cooldown = cooldown };
    }

    static GameObject Photon(string name, System.Action<GameObject> build)
    {
        // The PhotonView is added before the caller's build runs, so the build code can already
        // find it on the object.
        GameObject prefab = Prefab(name, go =>
        {
            go.AddComponent<PhotonView>();
            build(go);
        });
        // The prefab is registered under the same name given to Prefab, which is the name used to
        // spawn it.
        Resources.Register(name, prefab);
        return prefab;
    }

    static GameObject Projectile(string name, GameObject spawnOnDestroy)
    {
        return Prefab(name, go =>
        {
            // Every projectile, bullet or rocket shell, gets a trigger sphere, a trail, Fx as its
            // explosion effect and a BumpSpeed of 20.
            go.layer = LayerMask.NameToLayer("Projectiles");
            go.AddComponent<SphereCollider>().isTrigger = true;
            go.AddComponent<TrailRenderer>();
            Projectile p = go.AddComponent<Projectile>();
            p.SpawnOnDestroy = spawnOnDestroy;
            p.ExplosionFx = Fx;
            p.BumpSpeed = 20;
        });
    }

    static GameObject Weapon(string name, RewardRarity rarity, GameObject projectile, System.Action<Weapon.WeaponConfig> config)
    {
        return Prefab(name, go =>
        {
            Weapon w = go.AddComponent<Weapon>();
            w.Rarity = rarity;
            // The global:: prefix is needed because inside this class the name Weapon in an
            // expression resolves to the Weapon method, not to the type.
            w.Type = global::Weapon.WeaponType.Primary;
            w.Projectile = projectile;
            w.BulletAnchor = Go("BulletAnchor", go.transform, typeof(LineRenderer), typeof(LaserSight));
            // The muzzle sits 8 units forward on the local z axis, and projectiles start from this
            // anchor.
            w.BulletAnchor.transform.localPosition = new Vector3(0, 0, 8);
            w.ProjectilesCanBeDelete = true;
            // The caller's lambda writes the table values straight into this component's Config.
            config(w.Config);
        });
    }

    static void Player(GameObject go)
    {
        go.tag = "Player";
        go.layer = LayerMask.NameToLayer("Player");
        Rigidbody rb = go.AddComponent<Rigidbody>();
        // Freezing Y keeps the body on the ground plane, and rotation is left free.
        rb.constraints = RigidbodyConstraints.FreezePositionY;
        go.AddComponent<CapsuleCollider>().center = new Vector3(0, 15, 0);
        // GetComponent finds the capsule just added because it is the only one so far. The trigger
        // capsule must be added after these lines, or it could be the one these lines return.
        go.GetComponent<CapsuleCollider>().height = 30;
        go.GetComponent<CapsuleCollider>().radius = 6;
        // The trigger has the same shape as the solid capsule, 30 high with radius 6 centred at
        // 15, so overlaps register where the player collides.
        CapsuleCollider trigger = go.AddComponent<CapsuleCollider>();
        trigger.center = new Vector3(0, 15, 0);
        trigger.height = 30;
        trigger.radius = 6;
        trigger.isTrigger = true;

        PlayerController p = go.AddComponent<PlayerController>();
        p.MoveSpeed = 60;
        p.Legs = Go("Legs", go.transform).transform;
        p.WeaponAnchor = Go("WeaponAnchor", go.transform).transform;
        p.WeaponAnchor.localPosition = new Vector3(0, 13, 0);
        p.Crown = Go("Crown", go.transform);
        p.Billboard = Go("Billboard", go.transform).transform;
        // The life bar hangs under the Billboard, and enemies reuse the same layout through
        // Enemy<T>.
        p.LifeIngame = LifeBar(p.Billboard);
        p.DeathFx = Fx;
    }

    static LifeBar LifeBar(Transform parent)
    {
        // The bar is given a RectTransform so that its HP text and the Life and Damage images can
        // be laid out as UI.
        GameObject go = Go("LifeBar", parent, typeof(RectTransform));
        LifeBar bar = go.AddComponent<LifeBar>();
        bar.HP = Text("HP", bar.transform);
        bar.Life = Add<Image>("Life", bar.transform);
        bar.Damage = Add<Image>("Damage", bar.transform);
        return bar;
    }

    /// <summary>
    /// This sets up the shared enemy body: a solid sphere of radius 6 at the origin and a wider
    /// trigger of radius 8 raised to height 10, on the Enemies layer.
    /// </summary>
    static T Enemy<T>(GameObject go) where T : IAController
    {
        go.layer = LayerMask.NameToLayer("Enemies");
        go.AddComponent<Rigidbody>();
        go.AddComponent<SphereCollider>().radius = 6;
        SphereCollider trigger = go.AddComponent<SphereCollider>();
        trigger.radius = 8;
        trigger.center = new Vector3(0, 10, 0);
        trigger.isTrigger = true;
        GameObject body = Go("Body", go.transform, typeof(Animator));
        // The Body child, with its own Animator, is left inactive, while the controller drives the
        // separate Animator added to the root.
        body.SetActive(false);
        T ia = go.AddComponent<T>();
        ia.Team = 3;
        ia.Animator = go.AddComponent<Animator>();
        ia.Billboard = Go("Billboard", go.transform).transform;
        ia.LifeIngame = LifeBar(ia.Billboard);
        ia.DeathFx = Fx;
        return ia;
    }

    static void Pickup(string name, PowerUp.Type type, int amount)
    {
        Photon(name, go =>
        {
            go.layer = LayerMask.NameToLayer("Bonus");
            Rigidbody rb = go.AddComponent<Rigidbody>();
            rb.isKinematic = true;
            go.AddComponent<SphereCollider>().isTrigger = true;
            // This is the sphere added on the line above, since it is the only SphereCollider on
            // the pickup.
            go.GetComponent<SphereCollider>().radius = 8;
            go.AddComponent<Animation>();
            Go("Mesh", go.transform);
            PowerUp p = go.AddComponent<PowerUp>();
            p.PowerUpType = type;
            p.Amount = amount;
            p.ObjectToInstantiate = MedalGauge;
        });
    }
}
