/*
 * Shows an ability icon and its cooldown, through one instance reachable from Get. Awake registers
 * the instance and disables the component, so Update does not run until Init gets a perk with a
 * prefab. Use starts the cooldown at PerkCoolDown, and Update then ticks it down each frame
 * through UpdateCooldown, which redraws the fill and the seconds text. ReduceCoolDown and
 * UpgradePerk can cut the cooldown short.
 */
using UnityEngine;
using UnityEngine.UI;

public class Ultimate : MonoBehaviour
{
    public Animator UltimateAnim;
    public Image Icon;
    public Image IconTop;
    public Image IconDown;
    public Image Fill;
    public Image Overlay;
    public Text CoolDown;

    public float PerkCoolDown { get; set; }

    /// <summary>
    /// Ready once the remaining cooldown reaches zero; Init and UpgradePerk both clear it.
    /// </summary>
    public bool IsReady { get { return mUltimateCooldown <= 0f; } }

    private static Ultimate sInstance;
    public static Ultimate Get { get { return sInstance; } }

    private PerkConfig mPerk;
    private float mUltimateCooldown;

    #region UNITYMETHODS
    void Awake()
    {
        sInstance = this;

        Icon.enabled = false;

        enabled = false;
    }

    void Update()
    {
        if (mUltimateCooldown > 0f)
        {
            UpdateCooldown();
        }
    }
    #endregion

    public void Init(PerkConfig perk)
    {
        if (perk.Prefab != null)
        {
            Icon.sprite = perk.Icon;
            IconTop.sprite = perk.Icon;
            IconDown.sprite = perk.Icon;
            Icon.enabled = true;

            mPerk = perk;
            mUltimateCooldown = 0.0f;
            Overlay.enabled = false;

            enabled = true;

            PerkCoolDown = mPerk.Cooldown;
            UpdateCooldown();
        }
        else
        {
            // A perk without a prefab only empties the fill and changes nothing else.
            Fill.fillAmount = 0.0f;
        }
    }

    public void PlayNotReady()
    {
        UltimateAnim.Play("A_UI_PerkOnCD", 0, 0.0f);
    }

    public void Use()
    {
        // The full cooldown is set here, but the fill and text update only from the next Update
        // on.
        mUltimateCooldown = PerkCoolDown;
        Overlay.enabled = true;
    }

    public void ReduceCoolDown(float cooldownReduction)
    {
        // The reduction is a percentage of the full cooldown: with PerkCoolDown 20 and
        // cooldownReduction 25, 5 seconds come off.
        float decrement = PerkCoolDown * cooldownReduction / 100.0f;
        float oldCD = mUltimateCooldown;
        mUltimateCooldown -= decrement;
        // Only a cooldown that was running and now reaches zero is clamped to 0 and plays the
        // off-cooldown animation.
        if(oldCD>0 && mUltimateCooldown <= 0f)
        {
            mUltimateCooldown = 0f;
            UltimateAnim.Play("A_UI_PerkOffCD", 0, 0.0f);
        }
    }

    public void UpgradePerk()
    {
        // Halving the cooldown, e.g. from 20 to 10, also ends any running cooldown at once.
        PerkCoolDown /= 2f;
        mUltimateCooldown = 0;
        UpdateCooldown();
    }

    void UpdateCooldown()
    {
        // The fill shows the remaining share, e.g. 3 of 12 seconds gives 0.25; the text rounds up,
        // so 2.1 shows 3.
        Fill.fillAmount = mUltimateCooldown / PerkCoolDown;
        CoolDown.text = Mathf.Ceil(mUltimateCooldown).ToString();
        // The tick comes after drawing, so the values shown lag one frame behind.
        mUltimateCooldown -= Time.deltaTime;
        if (mUltimateCooldown <= 0f)
        {
            Overlay.enabled = false;
            mUltimateCooldown = 0f;
            UltimateAnim.Play("A_UI_PerkOffCD", 0, 0.0f);
            CoolDown.text = string.Empty;
        }
    }
}
