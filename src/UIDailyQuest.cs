/*
 * One daily objective row. Refresh shows its caption, reward and stored progress, and
 * RefreshProgress starts an animated fill from the stored value toward the stored value plus this
 * game's value. Update runs only while animating and advances the fill to the target. It then
 * either plays the completion animation and fills the completed panel, or asks the mission for the
 * next daily.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDailyQuest : MonoBehaviour
{	
	public Text DailyQuest;
	public Text DailyReward;
	public Image DailyProgress;

	public float Delay;
	public Animator DailyCompletedAnim;

	DailyObjective mObjective;
	float mNextValue;
	float mCurrentTimer;
	UIDailyMission mDailyMission;


	void Awake ()
	{
		mObjective = null;
		// Stays disabled until RefreshProgress starts an animation.
		enabled = false;
	}

	void Update ()
	{
		if (UpdateProgress ()) {
			this.enabled = false;
		}
	}

	public void UpdateObjective (DailyObjective objective)
	{
		mObjective = objective;
		Refresh ();
	}

	public void Refresh ()
	{
		if (mObjective == null) {
			gameObject.SetActive (false);
			return;
		}

		gameObject.SetActive (true);

		DailyQuest.text = mObjective.GetCaption (true);
		DailyReward.text = mObjective.Reward.ToString ();
		DailyProgress.fillAmount = mObjective.GetFillProgression ();
	}

	public void RefreshProgress (UIDailyMission dailyMission)
	{
		mDailyMission = dailyMission;
		
		int currentValue = mObjective.CurrentValue;
		int dailyValue = mObjective.Value;
		int gameValue = mObjective.GetGameValue ();
		
		// The target is clamped to the objective value and kept as a fraction: current 3, game 4
		// and value 5 give 1.0.
		mNextValue = currentValue + gameValue;
		
		if (mNextValue > dailyValue) {
			mNextValue = dailyValue;
		}
		
		mNextValue = mNextValue / dailyValue;
		// The timer starts at the current progress, so with Delay 2 and 3 of 5 done it begins at
		// 1.2 s, a fill of 0.6.
		mCurrentTimer = currentValue * Delay / dailyValue;
		enabled = true;
	}

	bool UpdateProgress ()
	{		
		mCurrentTimer += Time.deltaTime;
		// This reduces to mCurrentTimer / Delay, so the fill rises by 1/Delay per second.
		float timerAdjust = mCurrentTimer * mObjective.Value / Delay;
		timerAdjust = timerAdjust / mObjective.Value;
		DailyProgress.fillAmount = timerAdjust; 

		// On completion the chain is not advanced here; it continues later through
		// UIDailyCompleted.NextDaily.
		if (timerAdjust >= mNextValue) {
			if (mObjective.IsCompleted ()) {
				if (DailyCompletedAnim) {
					DailyCompletedAnim.Play ("A_UI_DailyMissionCompleted");
				}
				mDailyMission.DailyPanelCompleted.Init (mObjective);
			} else {
				mDailyMission.NextDaily ();
			}
			return true;
		}
		return false;
	}
}
