/*
 * Badge showing how many achievement tiers can be claimed. Awake shows the current count and
 * subscribes to NumberClaimUpdated, so AchievementManager must already exist; OnDestroy
 * unsubscribes. Zero hides the image and label, and counts above MAXCOUNTLABEL show as "99+".
 */
using UnityEngine;
using UnityEngine.UI;

public class UINotifAcv : MonoBehaviour
{
    public const int MAXCOUNTLABEL = 99;
    public Text Label;
    private void Awake()
    {
        ShowNotification(AchievementManager.Get.NumberClaim);

        AchievementManager.Get.NumberClaimUpdated += ShowNotification;
    }

    private void OnDestroy()
    {
        AchievementManager.Get.NumberClaimUpdated -= ShowNotification;
    }

    public void ShowNotification(int count)
    {
        if (count == 0)
        {
            DisableNotification();
            return;
        }

        string countString = string.Empty; 

        if (count > MAXCOUNTLABEL)
        {
            countString = MAXCOUNTLABEL + "+";
        }
        else
        {
            countString = count.ToString();
        }

        Label.text = countString;
        GetComponent<Image>().enabled = true;
        Label.gameObject.SetActive(true);
    }

    public void DisableNotification()
    {
        GetComponent<Image>().enabled = false;
        Label.gameObject.SetActive(false);
    }
}
