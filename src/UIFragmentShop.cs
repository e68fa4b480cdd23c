/*
 * Displays one daily weapon-fragment offer bought with medals, with its price, rarity colours and
 * the player's progress toward the weapon's next level. Init reads the weapon index for this offer
 * slot from the user's Offers list and hides the offer when it is negative. BuyItem charges medals
 * and updates local data at once. For logged-in players it also batches the server purchase: each
 * buy restarts a one-second timer, and BuyFragments then sends the accumulated count and spend in
 * one call. A static counter shared by all offers triggers a data reload only after every pending
 * server reply has returned.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script linked with the OfferOfDay gameObject in the Shop
/// </summary>
public class UIFragmentShop : MonoBehaviour
{
    //Parameters set in Inspector
    public TextMeshProUGUI Name;

    public TextMeshProUGUI Price;

    public TextMeshProUGUI Fragments;

    public Image Banner;

    public Image Outline;

    public Image ProgressBar;

    public Image SkinImage;

    public Image ItemImage;

    public Image ItemAnimImage;

    public Image UpgradeArrow;

    public Button BuyButton;

    public Animator BuyAnimation;

    /// <summary>
    /// Index into both MyUserData.Offers and MyUserData.OffersBought.
    /// </summary>
    int mOfferIndex;

    int mBasePrice;
    int mPrice;

    /// <summary>
    /// Index into WeaponsManager.Weapons, taken from Offers.
    /// </summary>
    int mItemIndex;

    Weapon mWeapon;
    String mSkinName;

    bool mWaiting;

    /// <summary>
    /// Purchases made since the last server call, and the medals spent on them; BuyFragments sends
    /// both and then resets them.
    /// </summary>
    int mCount;

    RewardRarity mRarity;

    /// <summary>
    /// Shared by every instance: the number of BuyFragments calls still waiting for their callback.
    /// </summary>
    static int sInventoryAskCount = 0;
    int mSpent;

    /// <summary>
    /// Subscribe to Unity GameData events.
    /// </summary>
    private void Awake()
    {
        // Subscribed from Awake to OnDestroy, so weapon changes refresh this offer even while it
        // is hidden.
        PlayerData.Get.MedalsUpdated += MedalsUpdated;
        PlayerData.Get.WeaponsUpdated += WeaponsUpdated;
    }

    /// <summary>
    /// Unsubscribe to Unity GameData events.
    /// </summary>
    private void OnDestroy()
    {
        PlayerData.Get.MedalsUpdated -= MedalsUpdated;
        PlayerData.Get.WeaponsUpdated -= WeaponsUpdated;
    }

    //Initialize the price and item displayed in this shop-item
    public void Init(int offerIndex)
    {
        mSpent = 0;
        mCount = 0;
        mOfferIndex = offerIndex;
        mItemIndex = PlayerData.Get.MyUserData.Offers[offerIndex];

        if (mItemIndex < 0)
        {
            // Returns before mWeapon is assigned, so a hidden offer keeps its previous weapon.
            gameObject.SetActive(false);
            return;

        }
        else
        {
            gameObject.SetActive(true);
        }

        // Rarity must be set before UpdateBannerColor and UpdatePrice, which both switch on it.
        mRarity = WeaponsManager.Get.Weapons[mItemIndex].GetComponent<Weapon>().Rarity;
        UpdateBannerColor();

        SkinImage.enabled = false;
        ItemImage.enabled = true;

        BuyAnimation.gameObject.SetActive(true);

        mWeapon = WeaponsManager.Get.Weapons[mItemIndex].GetComponent<Weapon>();
        ItemImage.sprite = mWeapon.WeaponISOSprite;
        ItemAnimImage.sprite = mWeapon.WeaponISOSprite;
        Name.text = TextManager.Get.RequestText(mWeapon.name.ToUpper());

        UpdateProgress();
        UpdatePrice();
        MedalsUpdated(0, true);
    }

    /// <summary>
    /// Update price to buy the card
    /// </summary>
    public void UpdatePrice()
    {
        switch (mRarity)
        {
            case RewardRarity.Common:
                mBasePrice = TitleData.Get.Economy.CommonPrice;
                break;

            case RewardRarity.Rare:
                mBasePrice = TitleData.Get.Economy.RarePrice;
                break;

            case RewardRarity.Epic:
                mBasePrice = TitleData.Get.Economy.EpicPrice;
                break;

            case RewardRarity.Legendary:
                mBasePrice = TitleData.Get.Economy.LegendaryPrice;
                break;
        }

        // Each purchase raises the price by one base step: with a base of 100 and 2 already
        // bought, the price is 100 × 3 = 300. A rarity outside the four cases keeps the previous
        // mBasePrice.
        mPrice = mBasePrice * (1 + PlayerData.Get.MyUserData.OffersBought[mOfferIndex]);

        Price.text = mPrice.ToString();
    }

    /// <summary>
    /// Buy the offer items
    /// </summary>
    public void BuyItem()
    {
        if (!mWaiting && PlayerData.Get.Currencies.Medals >= mPrice )
        {
            Sound.Get.Play(SoundNames.UI_BUY_CHESTS);

            // The charge and the bought count change locally before any server call, so
            // UpdatePrice below already shows the next, higher price.
            PlayerData.Get.SubtractMedals(mPrice);
            PlayerData.Get.MyUserData.OffersBought[mOfferIndex]++;

            BuyAnimation.Play("A_UI_BuyDailyOffer");
            mCount++;
            mSpent += mPrice;

            if (!PlayerData.Get.IsGuest)
            {
                // Restarting the delay folds rapid clicks into one request. Three buys at 100, 200
                // and 300 send mCount 3 and mSpent 600 in a single call.
                CancelInvoke("BuyFragments");
                Invoke("BuyFragments", 1.0f);

                AnalyticsManager.Get.LogDailyOffer(mWeapon.name);
            }

            // Adds the fragment locally so UpdateProgress shows the new count right away.
            PlayerData.Get.AddWeapons(mWeapon.name, 1);


            UpdateProgress();
            UpdatePrice();
        }
        else
        {
            Sound.Get.Play(SoundNames.UI_ERROR);
        }
    }

    void BuyFragments()
    {
        // Incremented before the request and decremented in OnPlayfabReady.
        sInventoryAskCount++;

        PlayFabServer.Get.BuyFragments(mWeapon.name, mOfferIndex, mBasePrice, mSpent, mCount, OnPlayfabReady);

        // Cleared after the call is issued, so later purchases start a new batch.
        mCount = 0;
        mSpent = 0;
    }

    private void OnPlayfabReady()
    {
        sInventoryAskCount--;

        // Only the last outstanding reply reloads data, so overlapping requests from several
        // offers cause one reload.
        if (sInventoryAskCount == 0)
        {
            PlayFabServer.Get.LoadData(false, true, true);
        }
    }

    void LoadNewDailyOffer()
    {
        Dictionary<string, string> newData = new Dictionary<string, string>();
        bool epicOffer = UnityEngine.Random.value < ShopMenu.RatioEpicOnLegendary;

        UpdateBannerColor();        

        PlayerData.Get.MyUserData.Offers[2] = ShopMenu.GetOffer(PlayerData.Get.MyUserData.Offers[2],
                                                                                       epicOffer ? RewardRarity.Epic : RewardRarity.Legendary);
        PlayerData.Get.MyUserData.OffersBought[2] = 0;

        newData.Add("ThirdOffer", PlayerData.Get.MyUserData.Offers[2].ToString());
        newData.Add("ThirdOfferCount", PlayerData.Get.MyUserData.OffersBought[2].ToString());

        Init(mOfferIndex);

        PlayFabServer.Get.UpdateUserData(newData);
    }

    /// <summary>
    /// Update the Progress bar
    /// </summary>
    private void UpdateProgress()
    {
        if (mWeapon == null)
        {
            return;
        }

        WeaponInfo weaponInfo = PlayerData.Get.GetWeaponInfo(mWeapon.name);

        if (weaponInfo == null)
        {
            // A weapon the player does not own is treated as level 1 with no fragments.
            weaponInfo = new WeaponInfo(string.Empty, mWeapon.name, 0, 1, true);
        }

        WeaponUpgrade levelInfo = WeaponsManager.Get.GetWeaponUpgrade(mWeapon);
        // Subtracts the fragments already used to reach the current level, so the bar shows
        // progress within this level. With Count 12, a result of 10 and CardsRequired 20, it shows
        // "2 / 20" and fills to 0.1.
        int count = weaponInfo.Count - WeaponsManager.Get.GetFragmentsToLevel(mWeapon.Rarity, weaponInfo.Level - 1);

        Fragments.text = count + " / " + levelInfo.CardsRequired;

        float percentage = (float)count / levelInfo.CardsRequired;

        // With enough fragments to upgrade, the fill is capped at 1 and the full-bar colour is
        // used.
        if (count >= levelInfo.CardsRequired)
        {
            percentage = 1;
            ProgressBar.color = MenuManager.Get.WeaponBox.FullProgressBarColor;
            UpgradeArrow.color = MenuManager.Get.WeaponBox.FullProgressBarColor;
        }
        else
        {
            ProgressBar.color = MenuManager.Get.WeaponBox.DefaultProgressBarColor;
            UpgradeArrow.color = MenuManager.Get.WeaponBox.DefaultProgressBarColor;
        }

        ProgressBar.fillAmount = percentage;


        // An upgrade step that requires no cards hides the offer.
        if (levelInfo.CardsRequired == 0)
            gameObject.SetActive(false);
    }

    void MedalsUpdated(int count, bool directSet)
    {
    }

    private void WeaponsUpdated(bool update)
    {
        // The price is refreshed too because it depends on OffersBought, which can change with the
        // weapon data.
        UpdateProgress();
        UpdatePrice();
    }

    /// <summary>
    /// Banner and outline share the rarity colour; a rarity outside the four cases leaves them
    /// unchanged.
    /// </summary>
    private void UpdateBannerColor()
    {
        switch (mRarity)
        {
            case RewardRarity.Common:
                Banner.color = RewardsManager.CommonColor;
                Outline.color = RewardsManager.CommonColor;
                break;
            case RewardRarity.Rare:
                Banner.color = RewardsManager.RareColor;
                Outline.color = RewardsManager.RareColor;
                break;
            case RewardRarity.Epic:
                Banner.color = RewardsManager.EpicColor;
                Outline.color = RewardsManager.EpicColor;
                break;
            case RewardRarity.Legendary:
                Banner.color = RewardsManager.LegendaryColor;
                Outline.color = RewardsManager.LegendaryColor;
                break;
        }
    }
}
