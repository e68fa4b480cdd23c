/*
 * Panel shown when a daily objective completes. Init fills the title and reward, Show activates
 * the panel and plays the open animation, and NextDaily hides it and hands control back to the
 * owning UIDailyMission.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDailyCompleted : MonoBehaviour {
    public UnityEngine.UI.Text DailyTitle;
    public UnityEngine.UI.Text RewardAmount;

    /// <summary>
    /// Set by UIDailyMission.Start; NextDaily calls through it.
    /// </summary>
    public UIDailyMission UIDaily { get; set; }

    public Animator Anim;

    public void Init(DailyObjective daily)
    {
        DailyTitle.text = daily.GetCaption(false);
        RewardAmount.text = daily.Reward.ToString();
    }
    
    public void Show()
    {
        gameObject.SetActive(true);
        if (Anim)
        {
            Anim.Play("A_UI_DailyRewardOpen");
        }   
    }
  
    public void NextDaily()
    {
        gameObject.SetActive(false);
        UIDaily.NextDaily();
    }
}
