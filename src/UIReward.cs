/*
 * Shows one reward card from a chest opening. Init fills the name, count, badges and banner colour
 * and, for a weapon already owned, the fragment progress or the duplicate payout, then deactivates
 * the card. When the card is next enabled, OnEnable plays either the duplicate animation, only on
 * the first enable, or the fragment bar fill from the stored values. A card enabled before Init
 * switches itself off.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;

public class UIReward : MonoBehaviour
{
    public GameObject TrailFx { get; set; }

    public RewardType RewardType { get; private set; }
    public RewardRarity RewardRarity { get; private set; }

    public Animator WeaponFragmentAnimator;

    public Color DefaultProgressBarColor;
    public Color FullProgressBarColor;

    public TextMeshProUGUI Name;
    public TextMeshProUGUI RewardCount;

    public Image BannerLeft;
    public Image BannerRight;

    public GameObject Duplicate;
    public Animation DuplicateAnim;

    public GameObject New;

    public GameObject WeaponInfo;
    public Image UpgradeFill;
    public Image UpgradeArrow;
    public TextMeshProUGUI UpgradeCount;
    public TextMeshProUGUI UpgradeAvailable;
    public TextMeshProUGUI DuplicateText;
    public float FillDelay;
    public float ProgressBarFillTime;

    /// <summary>
    /// OnEnable consumes mDuplicate, so the duplicate animation plays once. mFrom, mTo and mMax
    /// hold the fragment bar's start, end and level requirement for FillProgressBar, and mPrice
    /// holds the duplicate payout.
    /// </summary>
    private bool mDuplicate;
    private bool mNew;

    private Reward mReward;

    private int mFrom;
    private int mTo;
    private int mMax;
    private int mPrice;
    private bool mUpgradeAvailable;

    private void OnEnable()
    {
        if (mReward == null)
        {
            gameObject.SetActive(false);
        }
        else
        {
            if (mDuplicate)
            {
                StartCoroutine(PlayDuplicateAnim());

                mDuplicate = false;
            }
            else if (!mNew && !Duplicate.activeSelf && mReward.Type == RewardType.Weapon)
            {
                StartCoroutine(FillProgressBar(mFrom, mTo, mMax));
            }
        }
    }

    public void Init(Reward reward, bool isNew, bool isDuplicate)
    {
        mUpgradeAvailable = false;

        mDuplicate = isDuplicate;
        mNew = isNew;

        // The card is kept inactive so that OnEnable's animations start only when the caller shows
        // it.
        gameObject.SetActive(false);

        Duplicate.SetActive(isDuplicate);
        New.SetActive(isNew);
        WeaponInfo.SetActive(false);

        mReward = reward;

        UpgradeArrow.enabled = false;
        UpgradeAvailable.enabled = false;

        switch (reward.Type)
        {
            case RewardType.Medals:

                Name.text = TextManager.Get.RequestText("TEXT_CHESTUNBOXING_MEDALS");
                RewardCount.text = "x" + reward.Count;
                
                break;

            case RewardType.Gems:

                Name.text = TextManager.Get.RequestText("GAME_REWARD_GEMS");
                RewardCount.text = "x" + reward.Count;
                
                break;

            case RewardType.Weapon:
                WeaponInfo.SetActive(!isNew);

                Name.text = TextManager.Get.RequestText(reward.Name.ToUpper());
                RewardCount.text = "x" + reward.Count;

                if (!isNew)
                {
                    WeaponInfo info = PlayerData.Get.GetWeaponInfo(reward.Name);
                    List<WeaponUpgrade> weaponsUpgrade = WeaponsManager.Get.GetWeaponsUpgrade(reward.Rarity);

                    // Levels start at 1, so level 1 reads the first entry of the rarity's upgrade
                    // list.
                    WeaponUpgrade weaponUpgrade = weaponsUpgrade[info.Level - 1];

                    if (isDuplicate)
                    {
                        UpgradeCount.text = TextManager.Get.RequestText("BUTTON_WEAPONS_MAX");
                        UpgradeFill.color = FullProgressBarColor;
                        UpgradeFill.fillAmount = 1f;

                        // The payout is per item, so 3 duplicates at 20 each show +60.
                        mPrice = reward.Count * RewardsManager.Get.GetDuplicatePrice(reward.Rarity);
                    }
                    else
                    {
                        int requirement = weaponUpgrade.CardsRequired;
                        // Progress within the current level is owned fragments minus those spent
                        // reaching it. With 45 owned, 30 to reach the level, 5 in this reward and
                        // 20 required, the bar goes from 10/20 (fill 0.5) to 15/20.
                        int count = info.Count - WeaponsManager.Get.GetFragmentsToLevel(reward.Rarity, info.Level - 1);
                        mFrom = count - reward.Count;
                        mTo = count;
                        mMax = requirement;

                        UpgradeCount.text = mFrom + "/" + mMax;
                        UpgradeFill.fillAmount = (float)mFrom / mMax;
                        UpgradeFill.color = (mFrom >= mMax) ? FullProgressBarColor : DefaultProgressBarColor;
                        
                        UpgradeArrow.color = UpgradeFill.color;

                        WeaponUpgrade nextUpgrade = weaponsUpgrade[info.Level - 1];

                        // A requirement of 0 hides the arrow. Otherwise the arrow shows, and
                        // reaching the requirement also marks an upgrade as available at the end
                        // of the fill.
                        if (nextUpgrade.CardsRequired == 0)
                        {
                            UpgradeArrow.enabled = false;
                        }
                        else
                        {
                            if (count >= nextUpgrade.CardsRequired)
                            {
                                UpgradeArrow.enabled = true;
                                mUpgradeAvailable = true;
                            }
                            else
                            {
                                UpgradeArrow.enabled = true;
                            }
                        }
                    }
                }
                break;

            case RewardType.Skin:
                // Sets the payout that PlayDuplicateAnim shows if the skin is a duplicate.
                mPrice = RewardsManager.Get.GetDuplicatePrice(reward.Rarity);
                Name.text = TextManager.Get.RequestText(reward.Name);
                RewardCount.text = string.Empty;

                break;
        }

        RewardRarity = reward.Rarity;
        RewardType = reward.Type;

        // Weapons take their rarity colour, and other weapon rarities leave the banners as they
        // were. Skins use the epic colour.
        if (reward.Type == RewardType.Weapon)
        {
            switch (reward.Rarity)
            {
                case RewardRarity.Common:
                    SetBannerColor(RewardsManager.CommonColor);
                    break;
                case RewardRarity.Rare:
                    SetBannerColor(RewardsManager.RareColor);
                    break;
                case RewardRarity.Epic:
                    SetBannerColor(RewardsManager.EpicColor);
                    break;
                case RewardRarity.Legendary:
                    SetBannerColor(RewardsManager.LegendaryColor);
                    break;
                default:
                    break;
            }
        }
        else if (reward.Type == RewardType.Gems)
        {
            SetBannerColor(RewardsManager.GemColor);
        }
        else if (reward.Type == RewardType.Medals)
        {
            SetBannerColor(RewardsManager.MedalColor);
        }
        else if (reward.Type == RewardType.Skin)
        {
            SetBannerColor(RewardsManager.EpicColor);
        }
        
    }

    private IEnumerator PlayDuplicateAnim()
    {
        // Waits half a second before showing the payout and playing the duplicate clip.
        yield return new WaitForSeconds(0.5f);

        DuplicateText.text = "+" + mPrice;

        Sound.Get.Play(SoundNames.UI_DUPLICATEITEM);
        DuplicateAnim.Play("A_UI_Duplicate");
    }

    private IEnumerator FillProgressBar(int from, int to, int max)
    {
        yield return new WaitForSeconds(FillDelay);

        UpgradeCount.text = from + "/" + max;
        UpgradeFill.fillAmount = (float)from / max;
        UpgradeFill.color = (from >= max) ? FullProgressBarColor : DefaultProgressBarColor;
        UpgradeArrow.color = UpgradeFill.color;

        WeaponFragmentAnimator.Play("A_UI_OnValueChanged");
        int lastValue = from;

        float startTime = Time.timeSinceLevelLoad;

        float ratio = 0f;

        // The last pass can push ratio past 1, so the exact end values are written after the loop.
        while(ratio < 1f)
        {
            ratio = (Time.timeSinceLevelLoad - startTime) / ProgressBarFillTime;

            float current = from + ((to - from) * ratio);

            UpgradeCount.text = (int)current + "/" + max;

            UpgradeFill.fillAmount = current / max;
            UpgradeFill.color = (current >= max) ? FullProgressBarColor : DefaultProgressBarColor;
            UpgradeArrow.color = UpgradeFill.color;

            // A tick sound plays when the whole-number count rises, at most once per frame, so
            // going from 10 to 15 gives up to five ticks.
            if((int)current > lastValue)
            {
                lastValue = (int)current;

                Sound.Get.Play(SoundNames.UI_NUMBERSINCREMENTATION_STEP);
            }

            yield return null;
        }

        UpgradeCount.text = to + "/" + max;
        UpgradeFill.fillAmount = (float)to / max;
        UpgradeFill.color = (to >= max) ? FullProgressBarColor : DefaultProgressBarColor;

        // The upgrade arrow and label light up only after the fill ends.
        if (mUpgradeAvailable)
        {
            UpgradeArrow.color = FullProgressBarColor;
            UpgradeArrow.enabled = true;
            UpgradeAvailable.enabled = true;
        }
    }

    private void SetBannerColor(Color color)
    {
        BannerLeft.color = color;
        BannerRight.color = color;
    }
}
