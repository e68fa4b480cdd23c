/*
 * Matchmaking tests: pressing Play with no room to join creates and joins one as its master client
 * and spawns the player; the chosen region, map and mode are kept for the next start; the room's
 * custom properties follow the player's level and choices. Further tests restart a match and
 * return to the menu after a lost connection.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MatchmakingTests : GameTest
{
    [Fact]
    public void PlayConnectsFindsNoRoomCreatesOneJoinsTheLobbyAndSpawnsThePlayer()
    {
        TutorialDone();
        Start();
        Engine.Run(1);

        Play("click Play\nwait 0.2");
        // With no room to find, Play creates one, so within 0.2 seconds this client is in the
        // room, its master and its creator.
        Assert.True(PhotonNetwork.inRoom);
        Assert.True(PhotonNetwork.isMasterClient);
        Assert.True(Matchmaking.Get.IsCreator);
        Assert.Equal(MenuManager.MenuType.Game, MenuManager.Get.CurrentMenu);
        Assert.NotNull(LobbyRoom.Get.MyPlayer);
        Assert.Same(LobbyRoom.Get.MyPlayer, PlayerData.Get.MyPlayer);
        Assert.Equal(PlayerData.Get.Name, LobbyRoom.Get.MyPlayer.Nickname);

        Play("wait 1.5");
        PlayerController player = Game.Get.MyPlayer;
        Assert.NotNull(player);
        Assert.Same(LobbyRoom.Get.MyPlayer, player.LobbyPlayer);
        Assert.Contains(SpawnManager.Get.PlayerSpawnPositions.Cast<Transform>(), t => (t.position - player.transform.position).magnitude < 1);
        Assert.Equal(Game.GameState.Playing, Game.Get.State);

        // A match marked started stays closed when a player leaves it.
        Matchmaking.Get.CloseRoom();
        // A player leaving after CloseRoom must not open the room again.
        Matchmaking.Get.OnPhotonPlayerDisconnected(null);
        Assert.False(PhotonNetwork.room.IsOpen);

        MenuManager.Get.LeaveRoom();
        Engine.Run(0.5f);
        Assert.False(PhotonNetwork.connected);
        Assert.False(PhotonNetwork.inRoom);
        Assert.Equal(MenuManager.MenuType.Main, MenuManager.Get.CurrentMenu);
    }

    [Fact]
    public void TheRegionMapAndModeChosenAreThoseOfTheNextStart()
    {
        TutorialDone();
        Start();
        Engine.Run(1);
        Assert.Contains("Region us", Screen());
        // The us region is clicked and index 1 is picked in both dropdowns, with a wait after each
        // choice so it is stored.
        Play("click Region us\npick MapDropdown 1\nwait 1\npick ModeDropdown 1\nwait 1");

        Restart();
        Engine.Run(1);
        Assert.DoesNotContain("Region us", Screen());
        // After the restart both dropdowns come back at 1, and with map 1 chosen the current scene
        // is Arena02.
        Assert.Equal(1, MenuManager.Get.MapDropdown.value);
        Assert.Equal(1, MenuManager.Get.ModeDropdown.value);
        Assert.True(BuddyXp.Get.Enabled);
        Assert.Equal("Arena02", DorvovioSceneManager.Get.CurrentScene);
        Play("click Play\nwait 0.2");
        // The region chosen before the restart is the one the connection uses.
        Assert.Equal(CloudRegionCode.us, PhotonNetwork.networkingPeer.CloudRegion);
    }

    [Fact]
    public void RoomCarriesTheMmrTierOfTheLevelAndTheMap()
    {
        Start();
        Engine.Run(1);
        // Levels 2, 3, 6 and 7 give tiers 0, 1, 1 and 2, which tests both sides of each tier
        // boundary: 2 against 3, and 6 against 7.
        foreach (var (level, tier) in new[] { (2, 0), (3, 1), (6, 1), (7, 2) })
        {
            // The tutorial flag is set on the in-memory cookie data each round, so each Play is
            // taken as coming from a player who has done the tutorial.
            PlayerData.Get.MyCookieData.TutorialCompleted = true;
            PlayerData.Get.StatsData.Level = level;
            Play("click Play\nwait 0.2");
            Room room = PhotonNetwork.room;
            Assert.Equal(tier, room.CustomProperties["mmr"]);
            Assert.Equal(DorvovioSceneManager.Get.SceneIndex, room.CustomProperties["map"]);
            Assert.Equal(MenuManager.Get.ModeDropdown.value, room.CustomProperties["mode"]);
            Assert.Equal(false, room.CustomProperties["highping"]);
            Assert.Equal((byte)8, room.MaxPlayers);
            Assert.True(room.IsOpen);
            // Leaving as a player does: quit the match, skip the results, back to the menu.
            Play("wait 1.5\nclick Pause\nclick Quit\nwait 2\nclick Menu\nwait 2.5\nclick Menu\nwait 0.5");
        }
    }

    [Fact]
    public void RestartClearsTheArenaAndSpawnsThePlayerAgain()
    {
        TutorialDone();
        Start();
        Engine.Run(1);
        Play("click Play\nwait 2");
        PlayerController first = Game.Get.MyPlayer;
        GameObject pickup = PhotonNetwork.InstantiateSceneObject("Life", new Vector3(200, 0, 200), Quaternion.identity, 0, new object[] { -1 });
        Play("wait 0.2\nclick Pause\nclick Restart\nclick Resume\nwait 2");
        // Restart from the pause menu destroys both the first player and the pickup, which then
        // read as null by Unity's equality.
        Assert.True(first == null);
        Assert.True(pickup == null);
        Assert.NotNull(Game.Get.MyPlayer);
        Assert.Equal(PlayerController.PlayerState.Alive, Game.Get.MyPlayer.State);
    }

    [Fact]
    public void AfterTheConnectionIsLostDisconnectBringsTheMenuBack()
    {
        TutorialDone();
        Start();
        Engine.Run(1);
        Play("click Play\nwait 2");
        // Leaving the room and disconnecting directly, without the menus, stands for a lost
        // connection.
        PhotonNetwork.LeaveRoom();
        PhotonNetwork.Disconnect();
        Play("wait 0.5");
        // Half a second later the local player is gone, and the Disconnect button must lead back
        // to the main menu.
        Assert.True(Game.Get.MyPlayer == null);
        Play("click Disconnect\nwait 1");
        Assert.Equal(MenuManager.MenuType.Main, MenuManager.Get.CurrentMenu);
    }
}
