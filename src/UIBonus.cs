/*
 * Power-up pickup notice: SetPowerUp swaps the icon sprite and restarts the pickup animation from
 * its first frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBonus : MonoBehaviour
{    
    public Image Icon1;
    public Animator BonusAnimator;

    public UIBonus()
	{
	}

    public void SetPowerUp(Sprite sprite)
    {
        Icon1.sprite = sprite;
        BonusAnimator.Play("IngamePickUp", 0 ,0);
    }
}
