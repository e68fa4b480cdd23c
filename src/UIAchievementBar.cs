/*
 * Draws a progress bar with "current/goal" text; the fill is capped at 1 and switches to the
 * completed color when reached, so 12 of 10 shows "12/10" with a full bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAchievementBar : MonoBehaviour
{
    public Image FillImage;
    public Text ValueText;
    
    public Color DefaultColor;
    public Color CompletedColor;

    public void Init(int currentValue, int value)
    {
        ValueText.text = currentValue + "/" + value;

        float f = (float)currentValue / value;
        if (f >= 1)
        {
            f = 1;
            FillImage.color = CompletedColor;
        }
        else
        {
            FillImage.color = DefaultColor;
        }

        FillImage.fillAmount = f;
    }
}
