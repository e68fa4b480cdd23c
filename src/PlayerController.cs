using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A player in the match, human or bot. Its owner moves it from the joysticks (a bot, toward the
/// nearest enemy), fires its weapon, dashes and picks up power-ups. HP changes go through the
/// UpdatePlayerHP RPC, and at 0 HP the owner sends Die: the killer scores, and the local human
/// goes to the results screen.
/// </summary>
public class PlayerController : Character
{
    public enum PlayerState
    {
        Alive,
        Dead,
    }

    /// <summary>
    /// Shots and hits with one weapon during the match.
    /// </summary>
    public class WeaponStat
    {
        public int Shots;
        public int Hits;
        public int HitsPlayers;
    }

    /// <summary>
    /// Name colours: team mates, then enemies from index 3.
    /// </summary>
    public static Color[] sPlayerColors = { new Color(0.23f, 0.53f, 1f), Color.green, Color.yellow, new Color(1f, 0.24f, 0.23f) };

    public const int KILL_SCORE = 10;
    /// <summary>
    /// Teams 1 and 2 play team mode and the arena's enemies have their own; solo sides start here.
    /// </summary>
    public const int SOLO_TEAMS = 100;

    public Transform Legs;
    public Transform WeaponAnchor;
    public GameObject Crown;
    public float MaxShield = 50;
    public float DashSpeed = 250;
    public float DashDuration = 0.2f;
    public float DashCooldown = 2f;
    public float SpawnInvincibility = 2f;
    public float DeathDelay = 1.5f;
    public float BotFireRange = 150;
    public float PerkRange = 100;

    public event Action<float, float, int> OnBuddyXp;

    public PlayerState State { get; private set; }
    public LobbyPlayer LobbyPlayer { get; private set; }
    public bool IsIA { get; private set; }
    public bool IsFiring { get; private set; }
    public bool IsRunning { get; private set; }
    public float Shield { get; private set; }
    public Weapon Weapon { get { return mWeapon; } }

    public bool IsFullHP { get { return HP >= mCurrentMaxHp; } }
    public bool ShieldDamaged { get { return Shield < MaxShield; } }
    public bool IsInvincible { get { return Time.timeSinceLevelLoad < mInvincibleUntil; } }
    /// <summary>
    /// 1 when the dash is ready, rising from 0 during its cooldown.
    /// </summary>
    public float DashRatio { get { return Mathf.Clamp01((Time.timeSinceLevelLoad - mDashTime) / DashCooldown); } }

    float mInvincibleUntil;
    float mDashTime = -100f;
    float mBuddyXp;
    float mDamageDealt;
    float mDamageReceived;
    Dictionary<int, WeaponStat> mWeaponStats = new Dictionary<int, WeaponStat>();
    int mSkin;

    protected override void Awake()
    {
        base.Awake();

        // [lobby player view, weapon, weapon level, skin, bot, level, flag, nickname, team], as
        // Game.SpawnPlayerPVP and LobbyPlayer.SpawnIA send it.
        object[] data = MyPhotonView.instantiationData;
        LobbyPlayer = LobbyRoom.Get.GetPlayerByViewId((int)data[0]);
        mSkin = (int)data[3];
        IsIA = (bool)data[4];
        // In solo (team 0) every player is a side of its own.
        Team = (int)data[8] == 0 ? SOLO_TEAMS + MyPhotonView.viewID : (int)data[8];
        if (LobbyPlayer != null)
        {
            LobbyPlayer.Player = this;
            LobbyPlayer.Stats.StartTime = Time.realtimeSinceStartup;
            LobbyPlayer.ResetKillStreak();
        }

        SetWeapon((int)data[1], (int)data[2]);

        HP = mCurrentMaxHp;
        Shield = MaxShield;
        State = PlayerState.Alive;
        mInvincibleUntil = Time.timeSinceLevelLoad + SpawnInvincibility;
        if (Crown != null)
        {
            Crown.SetActive(false);
        }

        Game.Get.AddPlayer(this);
        if (MyPhotonView.isMine && !IsIA)
        {
            Game.Get.MyPlayer = this;
            Game.Get.BlockInput(false);
            PlayerData.Get.Currencies.TemporaryMedals = 0;
        }
    }

    /// <summary>
    /// The HUD is up by now: the ultimate takes the skin's perk, and the buddy panel hears this player.
    /// </summary>
    private void Start()
    {
        if (MyPhotonView.isMine && !IsIA && Ultimate.Get != null)
        {
            Ultimate.Get.Init(SkinsManager.Get.Skins[mSkin].Perk);
        }
        if (MyPhotonView.isMine && !IsIA && UIGameCamera.Get != null)
        {
            UIGameCamera.Get.BuddyInfo.Register(this);
            UIGameCamera.Get.BuddyInfo.Init(BuddyXp.Get != null && BuddyXp.Get.Enabled);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (Game.Get != null)
        {
            Game.Get.RemovePlayer(this);
            if (Game.Get.MyPlayer == this)
            {
                Game.Get.MyPlayer = null;
                if (UIGameCamera.Get != null)
                {
                    UIGameCamera.Get.BuddyInfo.Unregister(this);
                }
            }
        }
        if (mWeapon != null && PoolManager.Get != null)
        {
            PoolManager.Get.Release(mWeapon.gameObject);
        }
    }

    /// <summary>
    /// Takes a weapon of WeaponsManager.Weapons in hand.
    /// </summary>
    void SetWeapon(int index, int level)
    {
        if (mWeapon != null)
        {
            PoolManager.Get.Release(mWeapon.gameObject);
        }

        GameObject weapon = PoolManager.Get.GetObject(WeaponsManager.Get.Weapons[index]);
        weapon.transform.SetParent(WeaponAnchor, false);
        weapon.transform.localPosition = Vector3.zero;
        weapon.transform.localRotation = Quaternion.identity;
        mWeapon = weapon.GetComponent<Weapon>();
        mWeapon.Level = level;
        mWeapon.SetOwner(this, true, MyPhotonView.isMine && !IsIA);

        if (MyPhotonView.isMine && !IsIA && UIGameCamera.Get != null)
        {
            UIGameCamera.Get.UpdateWeapon(mWeapon);
        }
    }

    protected override void Update()
    {
        base.Update();

        if (State == PlayerState.Alive && LobbyPlayer != null && LobbyPlayer.IsLeader)
        {
            LobbyPlayer.Stats.TimeWithCrown += Time.deltaTime;
        }

        if (State != PlayerState.Alive || !MyPhotonView.isMine)
        {
            return;
        }

        Vector3 move = Vector3.zero;
        Vector3 aim = Vector3.zero;
        bool fire = false;

        if (IsIA)
        {
            BotInput(out move, out aim, out fire);
        }
        else if (!Game.Get.InputBlocked && !Game.Get.Paused)
        {
            HumanInput(out move, out aim, out fire);
        }

        if (Stunned)
        {
            move = Vector3.zero;
            fire = false;
        }

        if (Time.timeSinceLevelLoad - mDashTime > DashDuration)
        {
            Vector3 velocity = move * MoveSpeed;
            velocity.y = mRigidBody.velocity.y;
            mRigidBody.velocity = velocity;
        }

        IsRunning = move.sqrMagnitude > 0.01f;
        Vector3 facing = aim.sqrMagnitude > 0.01f ? aim : move;
        if (facing.sqrMagnitude > 0.01f)
        {
            transform.rotation = Quaternion.LookRotation(facing.normalized);
        }
        if (Legs != null && IsRunning)
        {
            Legs.rotation = Quaternion.LookRotation(move.normalized);
        }

        IsFiring = fire && !Game.Get.BlockFire;
        if (IsFiring && mWeapon.IsReady)
        {
            mWeapon.FireRPC(mWeapon.BulletAnchor.transform.position, transform.forward, PhotonNetwork.ServerTimestamp);
            Stat(mWeapon.Index).Shots++;
            if (!IsIA)
            {
                UIGameCamera.Get.UpdateAmmo(mWeapon.Ammo, mWeapon.Config.Ammo);
            }
        }
    }

    /// <summary>
    /// The first joystick moves; the second aims and fires. The fire button fires where the player
    /// faces.
    /// </summary>
    void HumanInput(out Vector3 move, out Vector3 aim, out bool fire)
    {
        move = Axis(0);
        aim = Axis(1);
        if (Game.Get.MoveBlocked)
        {
            move = Vector3.zero;
        }
        fire = aim.sqrMagnitude > 0.25f || Input.GetMouseButton(0) || Game.Get.IsTouchPressed() || Game.Get.ClickFire;
        Game.Get.ClickFire = false;
        Game.Get.JoysticksMoved = move.sqrMagnitude > 0 || aim.sqrMagnitude > 0;
    }

    static Vector3 Axis(int index)
    {
        ReplaceJoystick[] joysticks = Game.Get.Joysticks;
        if (joysticks == null || index >= joysticks.Length || joysticks[index] == null || joysticks[index].Joystick == null)
        {
            return Vector3.zero;
        }
        ETCJoystick joystick = joysticks[index].Joystick.GetComponent<ETCJoystick>();
        Vector3 axis = new Vector3(joystick.axisX.axisValue, 0, joystick.axisY.axisValue);
        return axis.sqrMagnitude > 1 ? axis.normalized : axis;
    }

    /// <summary>
    /// A bot runs at the nearest opponent and fires once in range.
    /// </summary>
    void BotInput(out Vector3 move, out Vector3 aim, out bool fire)
    {
        move = aim = Vector3.zero;
        fire = false;

        PlayerController target = null;
        float best = float.MaxValue;
        foreach (PlayerController p in Game.Get.Players)
        {
            if (p == null || p == this || p.State != PlayerState.Alive || p.Team == Team)
            {
                continue;
            }
            float d = (p.transform.position - transform.position).sqrMagnitude;
            if (d < best)
            {
                best = d;
                target = p;
            }
        }

        if (target == null)
        {
            return;
        }

        Vector3 toTarget = target.transform.position - transform.position;
        toTarget.y = 0;
        aim = toTarget.normalized;
        fire = best < BotFireRange * BotFireRange;
        move = fire ? Vector3.zero : aim;
    }

    public void Dash()
    {
        if (State != PlayerState.Alive || Game.Get.DashBlocked || DashRatio < 1)
        {
            return;
        }
        mDashTime = Time.timeSinceLevelLoad;
        Vector3 velocity = transform.forward * DashSpeed;
        velocity.y = 0;
        mRigidBody.velocity = velocity;
    }

    public override void Stop()
    {
        base.Stop();
        IsRunning = false;
        IsFiring = false;
    }

    /// <summary>
    /// The skin's perk, once the ultimate is ready, aimed PerkRange ahead.
    /// </summary>
    public void UsePerk()
    {
        PerkConfig perk = SkinsManager.Get.Skins[mSkin].Perk;
        if (State != PlayerState.Alive || perk.Prefab == null || Ultimate.Get == null)
        {
            return;
        }
        if (!Ultimate.Get.IsReady)
        {
            Ultimate.Get.PlayNotReady();
            return;
        }

        Vector3 start = WeaponAnchor.position;
        GameObject go = PoolManager.Get.GetObject(perk.Prefab, transform.position, transform.rotation, string.Empty);
        Perk effect = go.GetComponent<Perk>();
        effect.IsLocal = MyPhotonView.isMine;
        effect.Init(this, start, transform.position + PerkRange * transform.forward);
        Ultimate.Get.Use();
    }

    public void HideWeapon(bool hide)
    {
        if (mWeapon != null)
        {
            mWeapon.gameObject.SetActive(!hide);
        }
    }

    public void SetLeader(bool isLeader, bool showCrown)
    {
        if (Crown != null)
        {
            Crown.SetActive(isLeader && showCrown);
        }
    }

    // -------------------------------------------------------------------- HP

    /// <summary>
    /// The client that owns the shooter applies a hit; every client then takes the HP change. A
    /// shield absorbs damage first, and a player's own side does it no harm.
    /// </summary>
    public override void Hit(Character attacker, float damage, Vector3 bump, float stun = 0f)
    {
        if (State != PlayerState.Alive || HP <= 0 || Immune || IsInvincible || (attacker != null && attacker.Team == Team))
        {
            return;
        }

        float absorbed = Mathf.Min(Shield, damage);
        Shield -= absorbed;
        damage -= absorbed;

        PlayerController killer = attacker as PlayerController;
        int attackerId = killer != null ? killer.MyPhotonView.viewID : -1;
        MyPhotonView.RPC("UpdatePlayerHP", PhotonTargets.All, -damage, bump, attackerId);

        if (stun > 0)
        {
            Sleep(stun);
        }
    }

    /// <summary>
    /// A heal or, with a negative amount, damage from the attacker's player view (-1 for none).
    /// </summary>
    [PunRPC]
    public void UpdatePlayerHP(float amount, Vector3 bump, int attackerViewId)
    {
        if (State != PlayerState.Alive)
        {
            return;
        }

        HP = Mathf.Clamp(HP + amount, 0, mCurrentMaxHp);
        if (LifeIngame != null)
        {
            LifeIngame.SetHP(HP, mCurrentMaxHp);
        }

        if (amount < 0)
        {
            mDamageReceived -= amount;
            PlayHitSound();
            if (bump != Vector3.zero)
            {
                mRigidBody.AddForce(bump, ForceMode.VelocityChange);
            }
            if (MyPhotonView.isMine && !IsIA)
            {
                UIGameCamera.Get.PlayHitAnim();
            }

            PlayerController attacker = Find(attackerViewId);
            if (attacker != null)
            {
                attacker.mDamageDealt -= amount;
            }
        }

        if (HP <= 0 && MyPhotonView.isMine)
        {
            PlayerController attacker = Find(attackerViewId);
            int weapon = attacker != null ? attacker.Weapon.Index : -1;
            MyPhotonView.RPC("Die", PhotonTargets.All, attackerViewId, weapon, PhotonNetwork.ServerTimestamp);
        }
    }

    static PlayerController Find(int viewId)
    {
        return viewId < 0 ? null : Game.Get.Players.Find(p => p != null && p.MyPhotonView.viewID == viewId);
    }

    /// <summary>
    /// Death on every client: the killer (the player of that view, -1 for none, as when quitting)
    /// scores, the kill shows in the feed, and after DeathDelay the owner removes the player. The
    /// local human then leaves the game for the results screen.
    /// </summary>
    [PunRPC]
    public void Die(int killerViewId, int weaponIndex, int serverTimestamp)
    {
        if (State == PlayerState.Dead)
        {
            return;
        }

        State = PlayerState.Dead;
        HP = 0;
        Stop();
        DisableColliders(true);

        PlayerController killer = Find(killerViewId);
        if (LobbyPlayer != null)
        {
            PlayerStats stats = LobbyPlayer.Stats;
            stats.Deaths++;
            stats.DeathTime = Time.realtimeSinceStartup;
            stats.ScoreBeforeDeath = stats.Score;
            stats.Killer = killer != null && killer.LobbyPlayer != null ? killer.LobbyPlayer.Nickname : string.Empty;
        }

        if (killer != null && killer != this && killer.LobbyPlayer != null)
        {
            killer.LobbyPlayer.AddKill(KILL_SCORE);
            if (UIGameCamera.Get != null && killer.LobbyPlayer != null && LobbyPlayer != null)
            {
                UIGameCamera.Get.KilledBy.AddKill(killer.LobbyPlayer.Nickname + " > " + LobbyPlayer.Nickname);
            }
            if (BuddyXp.Get != null && killer.MyPhotonView.isMine && !killer.IsIA)
            {
                killer.MyPhotonView.RPC("AddBuddyXP", PhotonTargets.All, BuddyXp.Get.XpByKill, false);
            }
        }

        PlayDeathSound();
        if (DeathFx != null)
        {
            GameObject fx = PoolManager.Get.GetObject(DeathFx);
            fx.transform.position = transform.position + DeathFxOffset * Vector3.up;
        }

        Game.Get.RemovePlayer(this);
        if (MyPhotonView.isMine)
        {
            if (!IsIA && AnalyticsEvents.Get != null)
            {
                AnalyticsEvents.Get.LogMatchEndedEvent(GetMatchParameters(), PlayerData.Get.Currencies.TemporaryMedals);
            }
            StartCoroutine(RemoveAfterDeath());
        }
    }

    IEnumerator RemoveAfterDeath()
    {
        yield return new WaitForSeconds(DeathDelay);

        if (IsIA)
        {
            LobbyPlayer bot = LobbyPlayer;
            PhotonNetwork.Destroy(gameObject);
            if (bot != null)
            {
                bot.SpawnIA();
            }
        }
        else
        {
            Game.Get.LeaveGame();
        }
    }

    // -------------------------------------------------------------------- pickups and stats

    public void PickUp(PowerUp powerUp)
    {
        switch (powerUp.PowerUpType)
        {
            case PowerUp.Type.Life:
                if (MyPhotonView.isMine)
                {
                    MyPhotonView.RPC("UpdatePlayerHP", PhotonTargets.All, (float)powerUp.Amount, Vector3.zero, -1);
                }
                break;
            case PowerUp.Type.Shield:
                Shield = MaxShield;
                break;
            case PowerUp.Type.DamageUp:
                mWeapon.DamageMultiplier = 1f + powerUp.Amount / 100f;
                break;
            case PowerUp.Type.Weapon:
                SetWeapon(powerUp.Index, powerUp.Level);
                break;
        }

        if (BuddyXp.Get != null && MyPhotonView.isMine)
        {
            MyPhotonView.RPC("AddBuddyXP", PhotonTargets.All, BuddyXp.Get.XpByPowerUp, false);
        }
    }

    /// <summary>
    /// Buddy XP, while the buddy mode is on; the HUD hears each change through OnBuddyXp.
    /// </summary>
    [PunRPC]
    public void AddBuddyXP(float xp, bool reset)
    {
        if (BuddyXp.Get == null || !BuddyXp.Get.Enabled)
        {
            return;
        }

        mBuddyXp = reset ? xp : mBuddyXp + xp;
        int level = 0;
        while (mBuddyXp >= BuddyXp.Get.GetTotalXpForLevel(level + 1))
        {
            level++;
        }

        if (OnBuddyXp != null)
        {
            OnBuddyXp(mBuddyXp - BuddyXp.Get.GetTotalXpForLevel(level), BuddyXp.Get.GetXpForLevel(level + 1), level);
        }
    }

    /// <summary>
    /// Records a hit of this player's weapon, for the weapon stats.
    /// </summary>
    public void AddHit(Character target, float damage, int weaponIndex)
    {
        WeaponStat stat = Stat(weaponIndex);
        stat.Hits++;
        if (target is PlayerController)
        {
            stat.HitsPlayers++;
        }
    }

    WeaponStat Stat(int weaponIndex)
    {
        WeaponStat stat;
        if (!mWeaponStats.TryGetValue(weaponIndex, out stat))
        {
            stat = new WeaponStat();
            mWeaponStats[weaponIndex] = stat;
        }
        return stat;
    }

    /// <summary>
    /// The match as the analytics report it: weapon, weapon level, damage dealt and received,
    /// score, kills, best rank, shots, hits, hits on players, seconds played and skin.
    /// </summary>
    public string[] GetMatchParameters()
    {
        int shots = 0, hits = 0, hitsPlayers = 0;
        foreach (WeaponStat s in mWeaponStats.Values)
        {
            shots += s.Shots;
            hits += s.Hits;
            hitsPlayers += s.HitsPlayers;
        }

        PlayerStats stats = LobbyPlayer != null ? LobbyPlayer.Stats : new PlayerStats();
        return new[]
        {
            mWeapon.Index.ToString(), mWeapon.Level.ToString(), ((int)mDamageDealt).ToString(), ((int)mDamageReceived).ToString(),
            stats.Score.ToString(), stats.Kills.ToString(), stats.TopPosition.ToString(), shots.ToString(), hits.ToString(),
            hitsPlayers.ToString(), ((int)(Time.realtimeSinceStartup - stats.StartTime)).ToString(), mSkin.ToString(),
        };
    }
}
