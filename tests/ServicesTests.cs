using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

public class ServicesTests : GameTest
{
    [Fact]
    public void MenuClickPlaysItsSoundTextsComeFromTheTableAndAVideoBringsTheMusicBack()
    {
        Start();
        Engine.Run(1);

        Play("click ShopToggle");
        Assert.Contains(Find<Sound>().GetComponentsInChildren<AudioSource>(), s => s.clip != null && s.clip.name == SoundNames.UI_POPUP && s.isPlaying);
        Assert.Contains("Name: Pouch of medals", Screen());
        Assert.Contains(Analytics.Received, e => e.Key == "EnterShop");

        Sound.Get.ChangePlaylist("music_1-2");
        MenuManager.Get.ShowVideoAd("GemsShop");
        Assert.Equal(0f, Sound.Get.Music.volume);
        Engine.Step();
        Assert.Equal(1f, Sound.Get.Music.volume);
        Assert.Equal("music_1-2", Sound.Get.Music.clip.name);
    }

    [Fact]
    public void XpReachingALevelsTotalRaisesTheLevelAndBringsItsChest()
    {
        Start();
        Engine.Run(1);
        PlayerSlot slot = PlayerSlot.Get;

        // XpNeeded 100, 200, ...: level 2 takes 100 in total, level 3 takes 300.
        Assert.Equal(0f, slot.GetTotalExperienceForLevel(1));
        Assert.Equal(200f, slot.GetExperienceForLevel(3));
        Assert.Equal(300f, slot.GetTotalExperienceForLevel(3));
        Assert.Equal(slot.XpNeeded.Last(), slot.GetExperienceForLevel(40));

        PlayerData.Get.AddXP(99, false);
        Assert.Equal(1, (int)PlayerData.Get.StatsData.Level);
        PlayerData.Get.AddXP(200, false);
        Assert.Equal(2, (int)PlayerData.Get.StatsData.Level);
        PlayerData.Get.AddXP(1, false);
        Assert.Equal(3, (int)PlayerData.Get.StatsData.Level);

        // The results screen raises the level itself.
        PlayerData.Get.AddXP(1000, true);
        Assert.Equal(3, (int)PlayerData.Get.StatsData.Level);

        Engine.Run(0.5f);
        Assert.Equal(2, PlayerData.Get.Inventory.Chests.Where(c => c.Rarity == ChestRarity.Bronze).Sum(c => c.Count));
    }

    [Fact]
    public void DailyQuestCountsTheGamesKillsUpToItsGoalAndPaysWhenCompleted()
    {
        Start();
        Engine.Run(1);
        DailyObjective kills = GameData.Get.GetDaily(0);
        Assert.Equal(DailyObjective.ObjectiveType.KillEnemies, kills.Type);
        Assert.Null(GameData.Get.GetDaily(3));

        for (int i = 0; i < 6; i++) GameData.Get.AddValueSpecificEnemy("Kamikaze");
        kills.AddCurrentValue();
        Assert.Equal(6, kills.CurrentValue);
        Assert.False(kills.IsCompleted());
        Assert.Equal("Kill 10 enemies (6/10)", kills.GetCaption(true));

        // A second game of 6 kills completes the quest at its goal; the dailies screen pays it.
        PlayerData.Get.MyCookieData.TutorialCompleted = true;
        Play("click Play\nwait 3\nclick Pause\nclick Quit\nwait 3");
        for (int i = 0; i < 6; i++) GameData.Get.AddValueSpecificEnemy("Kamikaze");
        Play("click Dailies\nclick CountDailies\nwait 2");
        Assert.Equal(10, kills.CurrentValue);
        Assert.True(kills.IsCompleted());
        Assert.Contains("DailyTitle: Kill 10 enemies", Screen());

        int gems = PlayerData.Get.Currencies.Gems;
        Play("click Next\nwait 3\nwait 0.5");
        Assert.Equal(gems + kills.Reward, PlayerData.Get.Currencies.Gems);
        Assert.NotSame(kills, GameData.Get.GetDaily(0));
    }
}
