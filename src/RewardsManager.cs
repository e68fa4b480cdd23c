/*
 * Drives the chest-opening screen. It tracks chests whose open request is still in flight, waits
 * for the server result (or runs locally for guests), has the chest generate its rewards, then
 * shows and grants them. OpenChest and OpenDailyChestWithKey record the chest in mPendingChests,
 * switch the 3D view to the chest and subscribe Server_Get_ChestOpened to PlayFabServer's
 * ChestOpened event. A free chest first refreshes the inventory and opens only if a free ticket is
 * held. Server_Get_ChestOpened generates the rewards, passes them through OpenChestValidated into
 * GiveChestRewards, which fills one UI slot per reward, and then clears the pending entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RewardsManager : MonoBehaviour
{
    public static Color MedalColor = new Color(120/255.0f,120/255.0f,120/255.0f,1);
    public static Color GemColor = new Color(255/255.0f, 62/255.0f, 59 /255.0f, 1);
    public static Color CommonColor = new Color(59 / 255.0f, 136 / 255.0f, 255 / 255.0f, 1);
    public static Color RareColor = new Color(255 / 255.0f, 125 / 255.0f, 59 / 255.0f, 1);
    public static Color EpicColor = new Color(236 / 255.0f, 59 / 255.0f, 255 / 255.0f, 1);
    public static Color LegendaryColor = new Color(106 / 255.0f, 186 / 255.0f, 58 / 255.0f, 1);
    /// <summary>
    /// Set in Awake, so Get returns null before this component has awoken.
    /// </summary>
    private static RewardsManager sInstance;

    public Sprite[] ChestsSprites;
    public Transform RewardsTransform;
    public List<UIReward> UIRewards;
    public GameObject MedalPrefab;
    public GameObject GemPrefab;
    public GameObject SkinPrefab;
    public Animator BottomBoxAnimator;
    public CameraChestRewards ChestRewardsCamMovement;
    /// <summary>
    /// Height added to each displayed weapon model's prefab position.
    /// </summary>
    public float WeaponOffset = 25;

    /// <summary>
    /// Holds the free chest between the inventory request in OpenChest and the DataLoaded callback.
    /// </summary>
    Chest mFreeChest;
    /// <summary>
    /// Keyed by chest Id. An entry exists from the open request until its result is handled, which
    /// blocks a second open of the same chest in the meantime.
    /// </summary>
    Dictionary<string, Chest> mPendingChests = new Dictionary<string, Chest>();

    #region Public Properties
    public static RewardsManager Get
    {
        get { return sInstance; }
    }
    #endregion

    #region Public Methods
    #endregion

    #region Private Methods
    void Awake()
    {
        sInstance = this;
    }

    public void OnClickBackGrp()
    {
        Sound.Get.Play(SoundNames.UI_BACK);
    }

    public void OpenDailyChestWithKey(string keyId)
    {
        // Only the first daily chest is used. If it is already pending, the call returns without
        // sound, server request or screen change.
        if (!mPendingChests.ContainsKey(PlayerData.Get.Inventory.DailyChests[0].Id))
        {
            mPendingChests.Add(PlayerData.Get.Inventory.DailyChests[0].Id, PlayerData.Get.Inventory.DailyChests[0]);
        }
        else
            return;

        Sound.Get.Play(SoundNames.UI_OPENCHESTP1);
        MenuManager.Get.MenuBars.enabled = false;

        PlayFabServer.Get.OpenFreeChestWithKey(PlayerData.Get.Inventory.DailyChests[0].Id, keyId);
        PlayFabServer.Get.ChestOpened += Server_Get_ChestOpened;

        SwitchToChest(ChestRarity.Daily);
    }

    public void OpenChest(Chest chest)
    {
        Sound.Get.Play(SoundNames.UI_OPENCHESTP1);

        if (!mPendingChests.ContainsKey(chest.Id))
        {
            mPendingChests.Add(chest.Id, chest);
        }
        else
            return;

        MenuManager.Get.MenuBars.enabled = false;

        if (chest.Rarity == ChestRarity.Free)
        {
            // A free chest needs fresh currency data before it can open, so the screen waits on
            // the inventory reload.
            mFreeChest = chest;

            PlayFabServer.Get.DataLoaded += Server_Get_DataLoaded;
            PlayFabServer.Get.GetInventory();

            MenuManager.Get.EnableWaitingPanel(true);
        }
        else
        {
            SwitchToChest(chest.Rarity);

            // Guests have no server round trip. The handler is called directly with empty lists,
            // which GenerateGuestRewards does not read, and the chest is found because it was just
            // added as pending.
            if (PlayerData.Get.IsGuest)
            {
                Debug.LogWarning("b");

                List<RewardsManager.ItemInstance> items = new List<ItemInstance>();
                Dictionary<string, uint> currencies = new Dictionary<string, uint>();

                Server_Get_ChestOpened(chest.Id, items, currencies);

                Debug.LogWarning("c");
            }
            else
            {
                PlayFabServer.Get.OpenChest(chest.Id);
                PlayFabServer.Get.ChestOpened += Server_Get_ChestOpened;
            }
        }
    }

    void Server_Get_DataLoaded()
    {
        MenuManager.Get.EnableWaitingPanel(false);

        PlayFabServer.Get.DataLoaded -= Server_Get_DataLoaded;
        // The FreeTicket value read here comes from the inventory just reloaded by OpenChest.
        if (PlayerData.Get.Currencies.FreeTicket > 0)
        {
            PlayFabServer.Get.OpenFreeChest(mFreeChest.Id);
            PlayFabServer.Get.ChestOpened += Server_Get_ChestOpened;

            SwitchToChest(mFreeChest.Rarity);

            // Removes the chest from the local list now; OpenChestValidated later calls
            // PlayerData.RemoveChest on it as well.
            PlayerData.Get.Inventory.Chests.Remove(mFreeChest);
        }
        else
        {
            // Without a ticket the chest stays shut and can be tried again.
            mPendingChests.Remove(mFreeChest.Id);
            MenuManager.Get.MenuBars.enabled = true;
        }
    }

    void Server_Get_DataLoadedFailed()
    {
        PlayFabServer.Get.DataLoaded -= Server_Get_DataLoaded;
    }

    public void GiveChestRewards(ChestRarity rarity, List<Reward> rewards)
    {
        int totalMedalReward = 0;
        int totalGemsReward = 0;
        string weaponNames = ";";

        // Rewards beyond the number of UI slots are neither shown nor granted by this loop.
        for (int i = 0; i < rewards.Count && i < UIRewards.Count; i++)
        {
            Reward reward = rewards[i];

            bool firstTimeUnlock = false;
            bool newDuplicate = false;

            switch (reward.Type)
            {
                case RewardType.Medals:
                    totalMedalReward += reward.Count;
                    ShowMedalReward(i, reward.Count);
                    break;
                case RewardType.Gems:
                    totalGemsReward += reward.Count;
                    ShowGemsReward(i, reward.Count);
                    break;
                case RewardType.Weapon:

                    // Checked before any cards are added, so the slot can mark a weapon the player
                    // lacked until now.
                    if (!PlayerData.Get.HasWeapon(reward.Name))
                    {
                        firstTimeUnlock = true;
                    }

                    WeaponInfo weaponInfo = PlayerData.Get.GetWeaponInfo(reward.Name);

                    if (weaponInfo != null)
                    {
                        List<WeaponUpgrade> weaponUpgrades = WeaponsManager.Get.GetWeaponsUpgrade(reward.Rarity);

                        // The lookup uses the weapon's current level minus one, so Level must be
                        // at least 1 and within the upgrade list. When that entry needs zero
                        // cards, the cards become medals instead: Count 3 at a price of 5 gives
                        // 15.
                        if (weaponUpgrades[weaponInfo.Level - 1].CardsRequired == 0)
                        {
                            newDuplicate = true;

                            int medals = reward.Count * GetDuplicatePrice(reward.Rarity);
                            totalMedalReward += medals;
                        }
                    }

                    if (!newDuplicate)
                    {
                        PlayerData.Get.AddWeapons(reward.Name, reward.Count);
                    }

                    ShowWeaponReward(i, reward);
                    // Builds a semicolon-separated list for analytics; rewards A and B give
                    // ";A;B;".
                    weaponNames += reward.Name + ";";
                    break;
                case RewardType.Skin:

                    if (!PlayerData.Get.HasSkin(reward.Name))
                    {
                        firstTimeUnlock = true;
                        PlayerData.Get.AddSkin(reward.Name, true);
                    }
                    else
                    {
                        newDuplicate = true;

                        // A duplicate skin pays one duplicate price no matter what its Count is.
                        int medals = GetDuplicatePrice(reward.Rarity);
                        totalMedalReward += medals;
                    }

                    ShowSkinReward(i, reward.Name);
                    weaponNames += reward.Name + ";";
                    break;
            }

            UIRewards[i].Init(reward, firstTimeUnlock, newDuplicate);
        }

        //We already added the first medal to the amount shown
        if (!PlayerData.Get.IsGuest && totalMedalReward > 1)
        {
            // For example, a total of 150 sends 149. A total of 0 or 1 sends nothing, and guests
            // never reach the server here.
            PlayFabServer.Get.AddCurrency("MD", totalMedalReward - 1, true);
        }

        if (!PlayerData.Get.IsGuest && totalGemsReward > 1)
        {
            PlayFabServer.Get.AddCurrency("HD", totalGemsReward - 1, true);
        }

        // The logged medal total also includes medals converted from duplicates.
        AnalyticsEvents.Get.LogOpenCrateEvent(rarity.ToString(), totalMedalReward, totalGemsReward, weaponNames);
    }

    public void CloseChest()
    {
        foreach (var item in UIRewards)
        {
            item.gameObject.SetActive(false);
        }

        Sound.Get.Play(SoundNames.UI_BACK);
        MenuManager.Get.MenuBars.enabled = true;
        MenuManager.Get.GoBack();

        if (!PlayerData.Get.IsGuest)
        {
            // Guests keep only local data, so only signed-in players reload the inventory.
            PlayFabServer.Get.GetInventory();
        }
    }

    /// <summary>
    /// The product is truncated to an int, so CommonPrice 10 with DuplicateMultiplier 0.55 gives 5.
    /// Rarities not listed below give 0.
    /// </summary>
    public int GetDuplicatePrice(RewardRarity rarity)
    {
        EconomyInfo economy = TitleData.Get.Economy;

        if (rarity == RewardRarity.Common)
            return (int)(economy.CommonPrice * economy.DuplicateMultiplier);

        else if (rarity == RewardRarity.Rare)
            return (int)(economy.RarePrice * economy.DuplicateMultiplier);

        else if (rarity == RewardRarity.Epic)
            return (int)(economy.EpicPrice * economy.DuplicateMultiplier);

        else if (rarity == RewardRarity.Legendary)
            return (int)(economy.LegendaryPrice * economy.DuplicateMultiplier);

        return 0;
    }

    public static Color GetRarityColor(RewardRarity rarity)
    {
        switch (rarity)
        {
            // Any rarity without its own case gets the common color.
            default:
            case RewardRarity.Common:
                return CommonColor;
            case RewardRarity.Rare:
                return RareColor;
            case RewardRarity.Epic:
                return EpicColor;
            case RewardRarity.Legendary:
                return LegendaryColor;
        }
    }

    void Server_Get_ChestOpened(string chestId, List<ItemInstance> items, Dictionary<string, uint> currencies)
    {
        // Results for chest ids that are not pending are ignored, and the handler stays subscribed
        // for them.
        if (mPendingChests.ContainsKey(chestId))
        {
            Chest chest = mPendingChests[chestId];

            if (PlayerData.Get.IsGuest)
            {
                chest.GenerateGuestRewards();
            }
            else
            {
                chest.GenerateRewards(items, currencies);
            }

            // Rewards are shown before the pending entry is cleared and the handler is
            // unsubscribed.
            OpenChestValidated(chest);

            mPendingChests.Remove(chestId);

            PlayFabServer.Get.ChestOpened -= Server_Get_ChestOpened;
        }
    }

    public void OpenChestValidated(Chest chest)
    {
        PlayerData.Get.RemoveChest(chest);

        BottomBoxAnimator.Play("A_UI_BottomBoxShow");
        RewardChestFX.Get.PlayChestOpenedAnim(chest.Rarity);

        //UI3D
        ChestRewardsCamMovement.UI3DCameraSwitchToReward();

        // Runs after the chest is removed and the open animation has started, so the rewards fill
        // slots on the reward camera view.
        GiveChestRewards(chest.Rarity, chest.Rewards);
    }

    public void SwitchToChest(ChestRarity rarity)
    {
        MenuManager.Get.GoToChest();
        RewardChestFX.Get.PlayChestAnim(rarity);

        //UI3D
        ChestRewardsCamMovement.UI3DCameraSwitch();
    }

    void ShowMedalReward(int slot, int count)
    {
        // Each slot i is the i-th child of RewardsTransform, and its model sits under that child's
        // first child.
        Transform parent = RewardsTransform.GetChild(slot).GetChild(0);
        ClearChildren(parent);

        GameObject medalsObj = Instantiate(MedalPrefab);
        medalsObj.transform.SetParent(parent);
        medalsObj.transform.localScale = Vector3.one;
        medalsObj.transform.localPosition = Vector3.zero;
        medalsObj.transform.localRotation = Quaternion.identity;
    }

    void ShowGemsReward(int slot, int count)
    {
        Transform parent = RewardsTransform.GetChild(slot).GetChild(0);
        ClearChildren(parent);

        GameObject gemsObj = Instantiate(GemPrefab);
        gemsObj.transform.SetParent(parent);
        gemsObj.transform.localScale = Vector3.one;
        gemsObj.transform.localPosition = Vector3.zero;
        gemsObj.transform.localRotation = Quaternion.identity;
    }

    void ShowWeaponReward(int slot, Reward reward)
    {
        Transform parent = RewardsTransform.GetChild(slot).GetChild(0);
        ClearChildren(parent);

        GameObject weaponPrefab = WeaponsManager.Get.WeaponsDict[reward.Name];
        // Weapon models come from the pool instead of a new instance, unlike the other reward
        // kinds.
        GameObject weaponObj = PoolManager.Get.GetObject(weaponPrefab);

        Weapon weapon = weaponObj.GetComponent<Weapon>();
        weapon.RemoveParticleEffects();
        // Turns off the weapon behaviour and its laser sight so the model is display-only.
        weapon.enabled = false;
        weapon.BulletAnchor.GetComponent<LaserSight>().enabled = false;

        weaponObj.transform.SetParent(parent);
        weaponObj.transform.localScale = Vector3.one;
        weaponObj.transform.localPosition = (weaponPrefab.transform.localPosition + WeaponOffset * Vector3.up);
        weaponObj.transform.localRotation = Quaternion.identity;
    }

    void ShowSkinReward(int slot, string name)
    {
        Transform parent = RewardsTransform.GetChild(slot).GetChild(0);
        ClearChildren(parent);

        GameObject skinObj = Instantiate(SkinPrefab);
        Skin skin = SkinsManager.Get.SkinsDict[name];

        skinObj.transform.SetParent(parent);
        skinObj.transform.localScale = Vector3.one;
        skinObj.transform.localPosition = Vector3.zero;
        skinObj.transform.localRotation = Quaternion.identity;

        // SkinPrefab must have the torso mesh holder as child 0 and the legs holder as child 1.
        skinObj.transform.GetChild(0).GetComponent<MeshFilter>().mesh = skin.TorsoMenu;
        skinObj.transform.GetChild(1).GetComponent<MeshFilter>().mesh = skin.Legs;
    }

    void ClearChildren(Transform parent)
    {
        // Iterates backwards over the children. Destroy takes effect at the end of the frame, so
        // childCount does not change during this loop.
        for (int i = parent.childCount - 1; i >= 0; i--)
        {
            Destroy(parent.GetChild(i).gameObject);
        }
    }
    #endregion

    #region Structs
    /// <summary>
    /// Server item data as received. A null RemainingUses or UsesIncrementedBy means the value is
    /// absent.
    /// </summary>
    public class ItemInstance { public string ItemId; public string ItemInstanceId; public string ItemClass; public int? RemainingUses; public string DisplayName; public int? UsesIncrementedBy; }
    #endregion
}
