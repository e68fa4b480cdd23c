/*
 * Shows the current weapon's sprite, name and ammo on the HUD, and briefly flashes an outline
 * color whenever the ammo is set. UpdateAmmo sets the outline to OutlineColor and starts a timer.
 * Update counts the timer down and then restores OutlineStartColor.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIWeaponGame : MonoBehaviour
{
    public Image Weapon1;
    public Image Weapon2;
    public Image Outline;
    public Color OutlineColor;
    public Color OutlineStartColor;
    public float OutlineDuration;
    public TextMeshProUGUI AmmoCount;
    public TextMeshProUGUI AmmoTotal;
    public TextMeshProUGUI WeaponName;

    public Weapon CurrentWeapon { get; private set; }

    private float mOutlineTimer;
    private PlayerController.PlayerState mPlayerState;

    void Update()
    {
        // The start color is restored once, on the frame the timer crosses zero; another
        // UpdateAmmo call restarts the full duration.
        if (mOutlineTimer > 0)
        {
            mOutlineTimer -= Time.deltaTime;
            if (mOutlineTimer <= 0)
            {
                Outline.color = OutlineStartColor;
            }
        }
    }

    public void ChangeWeapon(Weapon weapon)
    {
        CurrentWeapon = weapon;
        // The ammo count hides for weapons whose configured ammo is 0 or less.
        AmmoCount.enabled = weapon.Config.Ammo > 0;
        AmmoCount.text = weapon.Ammo.ToString();
        Weapon1.sprite = weapon.WeaponSprite;
        Weapon2.sprite = weapon.WeaponSprite;

        // Both images take the sprite's pixel size, so each weapon keeps its own proportions.
        Vector2 size = weapon.WeaponSprite.rect.size;
        Weapon1.rectTransform.sizeDelta = size;
        Weapon2.rectTransform.sizeDelta = size;

        UpdateAmmo(weapon.Ammo, weapon.Config.Ammo);

        // The text key is the weapon manager's entry name at the weapon's Index, in upper case.
        WeaponName.text = TextManager.Get.RequestText(WeaponsManager.Get.Weapons[weapon.Index].name.ToUpper());
    }

    public void UpdateAmmo(int ammo, int total)
    {
        AmmoCount.text = ammo.ToString();
        AmmoTotal.text = total.ToString();
        Outline.color = OutlineColor;
        mOutlineTimer = OutlineDuration;
    }

    void UpdateState()
    {
        mPlayerState = Game.Get.MyPlayer.State;
        gameObject.SetActive(mPlayerState == PlayerController.PlayerState.Alive);
    }
}
