/*
 * Each frame copies the local player's dash ratio into the fill, leaving the fill unchanged while
 * there is no player.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDash : MonoBehaviour 
{
    public Image DashFill;

	void Update ()
    {
        var player = Game.Get.MyPlayer;
        if (player != null)
        {
            DashFill.fillAmount = player.DashRatio;
        }
	}
}
