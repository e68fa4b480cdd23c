using System.Collections;
using UnityEngine;

/// <summary>
/// The effect of a medal picked up in the match: the medal flies into the gauge, then the medals
/// are the player's and the HUD counts them.
/// </summary>
public class ActivateDropMedalUI : MonoBehaviour
{
    public float Duration = 0.5f;

    public void Init(GameObject medal, int amount)
    {
        StartCoroutine(Collect(medal, amount));
    }

    IEnumerator Collect(GameObject medal, int amount)
    {
        yield return new WaitForSeconds(Duration);

        PlayerData.Get.Currencies.TemporaryMedals += amount;
        PlayerData.Get.AddMedals(amount);
        if (UIGameCamera.Get != null)
        {
            UIGameCamera.Get.Medals.text = PlayerData.Get.Currencies.TemporaryMedals.ToString();
            UIGameCamera.Get.PlayDropMedalFX(amount);
        }

        PoolManager.Get.Release(medal);
        Destroy(gameObject);
    }
}
