/*
 * Steps through the daily quest rows one at a time. Each NextDaily call animates the row at Index,
 * adds to its objective and advances Index. Once no active row is left, it updates achievements,
 * resets game values, saves daily data and shows the exit button. UIDailyQuest and
 * UIDailyCompleted call NextDaily back to continue the chain.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIDailyMission : MonoBehaviour
{
    public List<UIDailyQuest> UIDailys;

    public GameObject ExitButton;

    public UIDailyCompleted DailyPanelCompleted;

    public int Index { get; set; }
    GameData mDailyData;

	void Start()
	{
        mDailyData = GameData.Get;

		DailyPanelCompleted.UIDaily = this;
		Index = 0;
		
		// Assumes UIDailys has at least three rows.
		for (int i = 0; i < 3; i++) {
			UIDailys [i].UpdateObjective(mDailyData.GetDaily(i));
		}

	}

	public void UpdateDaily()
	{
		
		if (mDailyData == null) {
			mDailyData = GameData.Get;
		}

		if (mDailyData.Dailies == null || mDailyData.Dailies.Count == 0) {
			return;
		}

		Index = 0;
		NextDaily();
	}

	public void NextDaily()
	{
		if (Index < UIDailys.Count) {
						if (UIDailys [Index] != null) {
								// An inactive row, which has no objective, ends the chain there.
								if (UIDailys [Index].gameObject.activeSelf) {
										UIDailys [Index].RefreshProgress (this);
										mDailyData.GetDaily (Index).AddCurrentValue (); 
										Index++;
										return;
								}
						}
				}

		AchievementManager.Get.UpdateAcv();
		GameData.Get.ResetValue();
		PlayerData.Get.SaveDailyData();
		ExitButton.SetActive(true);
	}
}
