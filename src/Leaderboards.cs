/*
 * Switches between the leaderboard and achievement panels, hiding whichever one was shown last;
 * the first call hides nothing, so the scene sets the starting state.
 */
using UnityEngine;

public class Leaderboards : MonoBehaviour
{
    public GameObject LeaderboardsPanel;
    public GameObject AchievementsPanel;

    
    private GameObject mCurrentPanel;

    public void GoToLeadearboard()
    {
        if (mCurrentPanel != null)
        {
            mCurrentPanel.SetActive(false);
        }

        mCurrentPanel = LeaderboardsPanel;
        mCurrentPanel.SetActive(true);
    }

    public void GoToAchievement()
    {
        if (mCurrentPanel != null)
        {
            mCurrentPanel.SetActive(false);
        }

        mCurrentPanel = AchievementsPanel;
        mCurrentPanel.SetActive(true);
    }
}
