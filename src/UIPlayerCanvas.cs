/*
 * Shows a reload bar over the player while the local player's weapon reloads. Update notices when
 * a reload starts and records the start time and the weapon's configured reload time. It then
 * fills the bar with elapsed time over total time until the reload ends.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPlayerCanvas : MonoBehaviour
{
    public GameObject ReloadRect;
    public GameObject ReloadBar;
    public Image ReloadFill;

    private bool mReloading;
    private float mStartReloadTime;
    private float mReloadDuration;

    #region UNITYMETHODS   

    void OnEnable()
    {
        ReloadBar.SetActive(false);
        ReloadRect.SetActive(false);
    }

    void Update()
    {
        // mReloading latches the start, so the start time is taken once per reload and not on
        // every frame.
        if(!mReloading && Game.Get.MyPlayer != null && Game.Get.MyPlayer.Weapon!= null && Game.Get.MyPlayer.Weapon.Reloading)
        {
            ReloadBar.SetActive(true);
            ReloadRect.SetActive(true);
            mReloading = true;
            mReloadDuration = Game.Get.MyPlayer.Weapon.Config.ReloadTime;
            mStartReloadTime = Time.timeSinceLevelLoad;
        }

        if (mReloading)
        {
            // E.g. a 2-second reload 0.5 seconds in gives 0.25.
            float progress = (Time.timeSinceLevelLoad - mStartReloadTime) / mReloadDuration;
            // The bar hides when the weapon stops reloading or when the time runs out, whichever
            // comes first, or when the player or its weapon is gone.
            if (Game.Get.MyPlayer == null || Game.Get.MyPlayer.Weapon == null || !Game.Get.MyPlayer.Weapon.Reloading || progress>= 1.0f)
            {
                mReloading = false;
                ReloadBar.SetActive(false);
                ReloadRect.SetActive(false);
            }
            else
            {
                ReloadFill.fillAmount = progress;
            }
        }
    }
    #endregion
}
