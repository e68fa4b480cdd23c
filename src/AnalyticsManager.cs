/*
 * Turns each business event into one custom analytics event: every public Log method passes an
 * event name and alternating field names and values to Send, which pairs them into a dictionary.
 * The single instance is created on the first read of Get.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;

/// <summary>
/// Sends the game's business events to the analytics service, each as a custom event.
/// </summary>
public class AnalyticsManager
{
    private static AnalyticsManager sInstance;
    public static AnalyticsManager Get
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new AnalyticsManager();
            }
            return sInstance;
        }
    }

    public void LogBuyGems(string bundleName, float price, int quantity)
    {
        Send("BuyGems", "Bundle", bundleName, "Price", price, "Quantity", quantity);
    }

    public void LogIAP(string bundleName, float price, int quantity)
    {
        Send("IAP", "Bundle", bundleName, "Price", price, "Quantity", quantity);
    }

    public void LogBuyMedals(int medals)
    {
        Send("BuyMedals", "Medals", medals);
    }

    public void LogCratePurchase(string crateName)
    {
        Send("CratePurchase", "Crate", crateName);
    }

    public void LogDailyOffer(string weaponName)
    {
        Send("DailyOffer", "Weapon", weaponName);
    }

    public void LogEnterShop()
    {
        // With no fields, the event is sent with an empty dictionary.
        Send("EnterShop");
    }

    public void LogInitStep(string stepName)
    {
        Send("TutorialInitStep", "Step", stepName);
    }

    public void LogCompleteStep(float duration, bool completed)
    {
        Send("TutorialCompleteStep", "Duration", duration, "Completed", completed);
    }

    static void Send(string eventName, params object[] fields)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        // Reads fields two at a time as name then value, so a trailing name without a value is
        // dropped; ("Medals", 5) gives one entry, Medals = 5.
        for (int i = 0; i + 1 < fields.Length; i += 2)
        {
            // A repeated field name keeps its last value.
            data[(string)fields[i]] = fields[i + 1];
        }
        Analytics.CustomEvent(eventName, data);
    }
}
