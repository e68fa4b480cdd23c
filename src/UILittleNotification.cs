using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script attached on Notification gameObject accross the Menu
/// </summary>
public class UILittleNotification : MonoBehaviour
{
    public Text Label;

    public const int MAXCOUNTLABEL = 99;

    public UILittleNotification() { }

    /// <summary>
    /// Show the Notification
    /// </summary>
    /// <param name="count"> Count must be >0. For count > 99 display 99+ </param>
    public void ShowNotification(int count)
    {
        // Zero hides the badge instead of showing "0".
        if(count == 0)
        {
            DisableNotification();
            return;
        }

        string labelText = string.Empty;

        // Counts above 99 are capped: 150 shows "99+", while 99 shows "99".
        if (count > MAXCOUNTLABEL)
        {
            labelText = MAXCOUNTLABEL + "+";
        }
        else
        {
            labelText = count.ToString();
        }

        Label.text = labelText;

        // The badge is activated only after its label is set.
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Hide the notification
    /// </summary>
    public void DisableNotification()
    {
        gameObject.SetActive(false);
    }
}
