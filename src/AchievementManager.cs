/*
 * Holds the player's achievement list, built from the rows PlayFabServer delivers, and the number
 * of tiers ready to claim, which it broadcasts through NumberClaimUpdated. AchievementData.Init
 * parses each row into up to three reward tiers plus the player's own count and claimed tiers.
 * UpdateAcv and UpdateSpecificAcv add progress, ClaimReward grants the next tier's XP, and
 * SaveAchievement writes the "id:count:claimed" entry back to the user data. AcvDatas is only
 * created in OnAchievementsReceived, so UpdateAcv and ClaimReward expect a receive to have
 * happened first. One instance survives scene loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AchievementManager : MonoBehaviour
{
    /// <summary>
    /// Names are matched without regard to case against the title id of a row; any title with no
    /// matching name becomes ACV_NOT_IMPLEMENTED.
    /// </summary>
    public enum AcvType
    {
        ACV_PLAY_GAME,
        ACV_KILL_ENEMY,
        ACV_REVIDED,
        ACV_UNLOCK_ARENA02,
        ACV_UNLOCK_ARENA_PVP,
        ACV_KILL_BOSS_ARENA01,
        ACV_KILL_BOSS_ARENA02,
        ACV_REACH_LEVEL,
        AVC_FACEBOOK_LIKE,
        ACV_NOT_IMPLEMENTED,
    }

    /// <summary>
    /// One tier: Count must reach Goal to claim it; a Goal of -1 marks an unused tier.
    /// </summary>
    public struct AchievementReward
    {
        public int Goal;
        public int Reward;
        public int Xp;
    }

    /// <summary>
    /// Claimed counts the tiers already taken, so it is also the index of the next tier in Rewards.
    /// </summary>
    public class AchievementData
    {
        public int AcvId;
        public AcvType Type;
        public string TitleId;

        public int Order;

        /// <summary>
        /// The tier count is the number of entries before the first Goal of -1, so a used tier
        /// after an unused one is never reached.
        /// </summary>
        public AchievementReward[] Rewards = new AchievementReward[3];
        public int Count;
        public int Claimed;

        public bool NeedUpdate;

        /// <summary>
        /// Expects at least 14 ';' fields: id, title, goals 2-4, rewards 5-7, XP 8-10, order 11,
        /// count 12, claimed 13. "7;X;10;50;;5;10;;20;40;;2;12;1" gives tiers 10/5/20 and 50/10/40,
        /// an unused third, Order 2, Count 12, Claimed 1. Fewer fields or a bad id, goal or order
        /// throw.
        /// </summary>
        public void Init(string data)
        {
            string[] d = data.Split(';');

            AcvId = int.Parse(d[0]);
            TitleId = d[1];

            try
            {
                // A title with no enum match is caught here instead of failing the whole row.
                Type = (AcvType)Enum.Parse(typeof(AcvType), TitleId, true);
            }
            catch (ArgumentException)
            {
                Type = AcvType.ACV_NOT_IMPLEMENTED;
            }

            for (int i = 0; i < 3; ++i)
            {
                if (!string.IsNullOrEmpty(d[2 + i]))
                {
                    Rewards[i].Goal = int.Parse(d[2 + i]);
                    Rewards[i].Reward = int.Parse(d[5 + i]);
                    Rewards[i].Xp = int.Parse(d[8 + i]);
                }
                else
                {
                    Rewards[i].Goal = -1;
                    Rewards[i].Reward = 0;
                    Rewards[i].Xp = 0;
                }
            }

            Order = int.Parse(d[11]);

            // The player new data is stored at last column of the CSV file
            int parse;
            // TryParse lets empty player columns, meaning no saved progress, fall back to 0.
            Count = int.TryParse(d[12], out parse) ? parse : 0;
            Claimed = int.TryParse(d[13], out parse) ? parse : 0;
        }

        /// <summary>
        /// Complete when every tier is claimed or Count reaches the last goal. Goals 10,50 with
        /// Count 50 and Claimed 0 is complete though nothing is claimed. With no tiers, Claimed
        /// &gt;= 0 returns true before Rewards[-1] is read.
        /// </summary>
        public bool IsCompleted()
        {
            int last = 0;
            foreach (AchievementReward r in Rewards)
            {
                if (r.Goal == -1)
                {
                    break;
                }
                last++;
            }

            if (Claimed >= last || Count >= Rewards[last - 1].Goal)
            {
                return true;
            }

            return false;
        }

        public bool CanClaim()
        {
            int last = 0;
            foreach (AchievementReward r in Rewards)
            {
                if (r.Goal == -1)
                {
                    break;
                }
                last++;
            }

            // The next tier is Rewards[Claimed]. Goals 10,50 with Count 12: Claimed 0 gives true
            // (12 >= 10), Claimed 1 gives false (12 < 50).
            if (Claimed < last && Count >= Rewards[Claimed].Goal)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns whether Count changed. Progress stops once IsCompleted holds, so Count can pass
        /// the last goal by at most the final increment. NeedUpdate marks the entry for
        /// SaveAchievements.
        /// </summary>
        public bool UpdateValue(int newValue)
        {
            if (newValue == 0 || IsCompleted())
            {
                return false;
            }

            Count += newValue;

            NeedUpdate = true;

            return true;
        }
    }

    public delegate void IntEventHandler(int value);

    /// <summary>
    /// Raised with the new total on every set of NumberClaim, even when the value is unchanged.
    /// </summary>
    public event IntEventHandler NumberClaimUpdated;

    [Header("Debug")]
    public bool ShowNotImplemented = false;

    /// <summary>
    /// Set by UIAchievementGrid when it is enabled; UpdateAcv only refreshes it while it is active.
    /// </summary>
    public UIAchievementGrid Grid { get; set; }
    public List<AchievementData> AcvDatas { get; private set; }

    private static AchievementManager sInstance;
    public static AchievementManager Get
    {
        get { return sInstance; }
    }

    private int mNumberClaim;
    public int NumberClaim
    {
        get { return mNumberClaim; }
        set
        {
            mNumberClaim = value;
            OnNumberClaimUpdate();
        }
    }

    /// <summary>
    /// A later copy destroys itself, so the first instance and its PlayFabServer subscription stay
    /// in place.
    /// </summary>
    private void Awake()
    {
        if (sInstance != null)
        {
            Destroy(gameObject);
            return;
        }

        sInstance = this;
        DontDestroyOnLoad(gameObject);

        NumberClaim = 0;
    }

    private void Start()
    {
        // PlayFabServer.Get must already exist when Start runs.
        PlayFabServer.Get.AchievementsReceived += OnAchievementsReceived;
    }

    /// <summary>
    /// Each call adds the current GameData totals to Count again. NumberClaim is recounted from
    /// zero over the whole list, and only entries marked NeedUpdate are saved.
    /// </summary>
    public void UpdateAcv()
    {
        NumberClaim = 0;

        foreach (var a in AcvDatas)
        {
            switch (a.Type)
            {
                case AcvType.ACV_PLAY_GAME:
                    a.UpdateValue(1);
                    break;

                case AcvType.ACV_KILL_ENEMY:
                    a.UpdateValue(GameData.Get.GetEnemiesKilled());
                    break;

                case AcvType.ACV_REVIDED:
                    a.UpdateValue(GameData.Get.RevivedFallenPlayersCount);
                    break;

                case AcvType.ACV_KILL_BOSS_ARENA01:
                    // Boss kills are looked up by the enemy name passed to GetValueSpecificEnemy.
                    a.UpdateValue(GameData.Get.GetValueSpecificEnemy("F_GI9_Tank"));
                    break;

                case AcvType.ACV_KILL_BOSS_ARENA02:
                    a.UpdateValue(GameData.Get.GetValueSpecificEnemy("F_RB7_Boss 1"));
                    break;

                default:
                    break;
            }

            // Checked after the update, so the badge reflects the new progress.
            if (a.CanClaim())
            {
                NumberClaim++;
            }
        }

        if (Grid && Grid.isActiveAndEnabled)
        {
            Grid.Refresh();
        }

        SaveAchievements();
    }

    /// <summary>
    /// Grants the XP of the tier at Claimed, then moves on. The badge drops only if no further tier
    /// is claimable: goals 10,50 with Count 60 and Claimed 0 leave Claimed 1 still claimable, so
    /// NumberClaim stays the same.
    /// </summary>
    public void ClaimReward(UIAchievementSlot slot)
    {
        var acv = AcvDatas.Find(x => x.AcvId == slot.AcvId);
        if (acv != null)
        {
            PlayerData.Get.AddXP(acv.Rewards[acv.Claimed].Xp, false);
            PlayerSlot.Get.UpdateXp();
            acv.Claimed++;
            acv.NeedUpdate = true;

            if (!acv.CanClaim())
            {
                NumberClaim--;
            }

            // Redraws the slot for the next tier or the completed state.
            slot.Init(acv);

            // PlayerData is saved as well, which stores the XP that was just added.
            SaveAchievement(acv);
            PlayerData.Get.Save(null);
        }
    }

    /// <summary>
    /// Only the two names below map to achievements; any other arena is ignored.
    /// </summary>
    public void UnlockArena(string nameArena)
    {
        switch (nameArena)
        {
            case "ARENA_00_PVP":
                UpdateSpecificAcv(AcvType.ACV_UNLOCK_ARENA_PVP);
                break;

            case "ARENA_02_ROBOTS":
                UpdateSpecificAcv(AcvType.ACV_UNLOCK_ARENA02);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Adds value to every entry of the type. The badge counts an entry once, only when it becomes
    /// claimable now. Entries are only marked NeedUpdate here; SaveAchievements in the next
    /// UpdateAcv writes them.
    /// </summary>
    public void UpdateSpecificAcv(AcvType type, int value = 1)
    {
        if (AcvDatas == null || AcvDatas.Count == 0)
        {
            return;
        }

        foreach (var a in AcvDatas)
        {
            if (a.Type == type)
            {
                // One already claimable is counted already.
                bool counted = a.CanClaim();
                if (a.UpdateValue(value) && a.CanClaim() && !counted)
                {
                    NumberClaim++;
                }
            }
        }
    }

    /// <summary>
    /// Writes each marked entry and clears its flag so it is not sent again.
    /// </summary>
    private void SaveAchievements()
    {
        foreach (var a in AcvDatas)
        {
            if (a.NeedUpdate)
            {
                SaveAchievement(a);
                a.NeedUpdate = false;
            }
        }
    }

    /// <summary>
    /// The player's part of an achievement goes to the user data "Achievements" as
    /// "id:count:claimed", beside the other entries, the form PlayFabServer puts back after the
    /// title's row for AchievementData.Init.
    /// </summary>
    private void SaveAchievement(AchievementData acv)
    {
        string id = acv.AcvId.ToString();
        // Drops any old entry with this id, so each id appears once. Saving id 7 with Count 20 and
        // Claimed 1 over "3:5:0;7:12:1" gives "3:5:0;7:20:1".
        List<string> entries = PlayerData.Get.MyUserData.Achievements.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
            .Where(e => e.Split(':')[0] != id).ToList();
        entries.Add(id + ":" + acv.Count + ":" + acv.Claimed);
        PlayerData.Get.MyUserData.Achievements = string.Join(";", entries);
        // Only the Achievements key is sent.
        PlayFabServer.Get.UpdateUserData(new Dictionary<string, string> { { "Achievements", PlayerData.Get.MyUserData.Achievements } });
    }

    private void OnAchievementsReceived(List<string> achievements)
    {
        // Replaces the whole list on each receive, and the badge count with it.
        NumberClaim = 0;
        if (AcvDatas == null)
        {
            AcvDatas = new List<AchievementData>();
        }
        else
        {
            AcvDatas.Clear();
        }

        foreach (string a in achievements)
        {
            AchievementData achv = new AchievementData();
            achv.Init(a);

            // Rows with no matching type are kept only when the debug flag ShowNotImplemented is
            // set.
            if (achv.Type != AcvType.ACV_NOT_IMPLEMENTED ||
                (achv.Type == AcvType.ACV_NOT_IMPLEMENTED && ShowNotImplemented))
            {
                if (achv.CanClaim())
                {
                    NumberClaim++;
                }

                AcvDatas.Add(achv);
            }
        }

        // OrderBy is stable, so rows with equal Order keep their received order; the result
        // replaces AcvDatas with a new list.
        AcvDatas = AcvDatas.OrderBy(x => x.Order).ToList();
    }

    /// <summary>
    /// The null check skips raising the event when nothing is subscribed.
    /// </summary>
    private void OnNumberClaimUpdate()
    {
        if (NumberClaimUpdated != null)
        {
            NumberClaimUpdated(NumberClaim);
        }
    }
}
