/*
 * Shows the assigned daily-completed panel on request and does nothing when none is set.
 */
using UnityEngine;

public class UIAnimNextDaily : MonoBehaviour
{
    public UIDailyCompleted DailyPanelCompleted;
	public UIAnimNextDaily()
	{
	}

    public void ShowUIDailyCompleted()
    {
        if (DailyPanelCompleted)
        {
            DailyPanelCompleted.Show();
        }
    }
}
