/*
 * Shows how many cards the player holds toward a weapon's next upgrade, as a count text and a
 * filled bar. The bar's color and animation mark three cases: no upgrade left, enough cards, or
 * still collecting.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIProgressBar : MonoBehaviour
{
    public Color DefaultProgressBarColor;
    public Color FullProgressBarColor;
    public Color MaxProgressBarColor;
    public Animator UpgradeBarAnimator;

    public Image FillImage;
    public Text Text;

    public void UpdateValue(Weapon weapon)
    {
        WeaponInfo info=PlayerData.Get.GetWeaponInfo(weapon.name);
        WeaponUpgrade upgrade= WeaponsManager.Get.GetWeaponUpgrade(weapon);

        Text.text = info.Count + " / " + upgrade.CardsRequired;
        // A CardsRequired of 0 is read as maxed out and replaces the count text. Checking it first
        // also means the division below never divides by zero.
        if (upgrade.CardsRequired == 0)
        {
            Text.text = TextManager.Get.RequestText("BUTTON_WEAPONS_MAX");
            FillImage.color = FullProgressBarColor;
            FillImage.fillAmount = 1.0f;
            UpgradeBarAnimator.Play("A_UpgradeBarIdle");
        }
        else if(info.Count >= upgrade.CardsRequired)
        {
            FillImage.color = FullProgressBarColor;
            FillImage.fillAmount = 1.0f;
            UpgradeBarAnimator.Play("A_UpgradeAvailable");
        }
        else
        {
            int max = upgrade.CardsRequired;
            int current = info.Count;
            FillImage.color = DefaultProgressBarColor;
            // E.g. 3 of 10 cards gives 0.3; the cast keeps the integer division from rounding it
            // down to 0.
            FillImage.fillAmount = (((float)current) / max);
            UpgradeBarAnimator.Play("A_UpgradeBarIdle");
        }
    }
}
