/*
 * Checks services the menus rely on: the click sound, texts read from the text table, analytics
 * events and music around video ads, along with the XP totals that raise the level and award
 * chests.
 */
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
        // The popup sound plays in the same frame as the click, and the medal pouch name comes
        // from the text table.
        Assert.Contains(Find<Sound>().GetComponentsInChildren<AudioSource>(), s => s.clip != null && s.clip.name == SoundNames.UI_POPUP && s.isPlaying);
        Assert.Contains("Name: Pouch of medals", Screen());
        Assert.Contains(Analytics.Received, e => e.Key == "EnterShop");

        Sound.Get.ChangePlaylist("music_1-2");
        // Showing a video ad mutes the music at once; one engine step later the music is back at
        // full volume with the same clip.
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

        // Worked: 99 stays at level 1; 99 + 200 = 299 is below 300, so level 2; one more makes
        // 300, which is level 3.
        PlayerData.Get.AddXP(99, false);
        Assert.Equal(1, (int)PlayerData.Get.StatsData.Level);
        PlayerData.Get.AddXP(200, false);
        Assert.Equal(2, (int)PlayerData.Get.StatsData.Level);
        PlayerData.Get.AddXP(1, false);
        Assert.Equal(3, (int)PlayerData.Get.StatsData.Level);

        // The results screen raises the level itself.
        PlayerData.Get.AddXP(1000, true);
        Assert.Equal(3, (int)PlayerData.Get.StatsData.Level);

        // After half a second of running, two bronze chests are held in total.
        Engine.Run(0.5f);
        Assert.Equal(2, PlayerData.Get.Inventory.Chests.Where(c => c.Rarity == ChestRarity.Bronze).Sum(c => c.Count));
    }
}
