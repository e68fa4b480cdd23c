/*
 * Checks that records outlive a restart and reach an outside service: a claimed achievement
 * reloads as claimed, and menu and match events are posted to the local analytics server.
 */
using System.Diagnostics;
using System.Linq;
using System.Net;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

public class RecordsTests : GameTest
{
    [Fact]
    public void AClaimedAchievementIsStillClaimedAfterARestart()
    {
        Start();
        Engine.Run(1);
        // Five games played make the achievement claimable; after the claim and a restart, the
        // count of 5 and Claimed of 1 are read back, and it cannot be claimed again.
        AchievementManager.Get.UpdateSpecificAcv(AchievementManager.AcvType.ACV_PLAY_GAME, 5);
        Play("click LeaderboardsToggle\nwait 0.5\nclick Achievements\nwait 0.2\nclick Claim\nwait 0.5");
        Assert.Equal(1, AchievementManager.Get.AcvDatas.Single(a => a.Type == AchievementManager.AcvType.ACV_PLAY_GAME).Claimed);

        Restart();
        Engine.Run(1);
        AchievementManager.AchievementData played = AchievementManager.Get.AcvDatas.Single(a => a.Type == AchievementManager.AcvType.ACV_PLAY_GAME);
        Assert.Equal(1, played.Claimed);
        Assert.Equal(5, played.Count);
        Assert.False(played.CanClaim());
    }

    [Fact]
    public void EventsOfAMenuClickAndAMatchReachTheAnalyticsServer()
    {
        // The analytics server must start, or no post could be seen below.
        Assert.True(AnalyticsServer.Start());
        TutorialDone();
        Start();
        Engine.Run(1);
        Play("click ShopToggle\nwait 0.5\nclick MainToggle\nwait 0.5\nclick Play\nwait 3\nclick Pause\nclick Quit\nwait 3");
        // Every LogPeriod seconds the events collected are posted.
        Play("wait 16");

        // Steps the engine for up to ten real seconds, until both the match-left event and the
        // shop screen name appear, because posts arrive over time; the received bodies are
        // URL-decoded before the search.
        var clock = Stopwatch.StartNew();
        string sent = "";
        while (clock.Elapsed.TotalSeconds < 10 && !(sent.Contains("matchLeft") && sent.Contains("'Shop'")))
        {
            Engine.Step();
            sent = WebUtility.UrlDecode(string.Join("\n", AnalyticsServer.Received));
        }
        Assert.Contains("'ui'", sent);
        Assert.Contains("'Shop'", sent);
        Assert.Contains("'matchStarted'", sent);
        Assert.Contains("'matchLeft'", sent);
        // Events carry the quoted user id, and the post includes a hash field.
        Assert.Contains("'" + PlayerData.Get.UserId + "'", sent);
        Assert.Contains("&hash=", sent);
    }
}
