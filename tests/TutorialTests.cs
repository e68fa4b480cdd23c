/*
 * Checks the first-run tutorial: it plays offline from a fixed spawn point, and at the end it
 * saves completion to the cookie and goes back online, so later starts go to an online room.
 * StepsStarted counts the children of the tutorial panel, which are added as steps begin, and the
 * tests track progress by that count.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
    static int StepsStarted { get { return UIGameCamera.Get.TutorialPanel.childCount; } }

    [Fact]
    public void ANewPlayerPlaysTheTutorialOfflineToTheEndAndTheNextStartMatchesOnline()
    {
        Start();
        Engine.Run(1);
        // On first run, choosing a region starts the tutorial offline at the spawn point (0, 0,
        // -250).
        Play("click Region eu\nwait 2");
        Assert.True(PhotonNetwork.offlineMode);
        Assert.True(SpawnManager.Get.GameTutorial.enabled);
        Assert.Equal(new Vector3(0, 0, -250), Game.Get.MyPlayer.transform.position);
        Assert.Contains("Description: Move to the arrow", Screen());

        // Two forward holds and one left hold reach the first points; the sniper is handed over,
        // and the lobby holds only this player.
        Play("hold up 0.83\nwait 0.1\nhold up 0.83\nwait 0.5\nhold left 1\nwait 1");
        Assert.Equal("Sniper", Game.Get.MyPlayer.Weapon.name);
        Assert.Contains("Description: Shoot the target", Screen());
        Assert.Single(LobbyRoom.Get.Players);

        // Hitting the target ends the tutorial: completion is written to the cookie and offline
        // mode is left.
        Play("hold aim-right 2\nwait 3");
        Assert.Contains("Text: Tutorial completed!", Screen());
        Assert.True(DataAccess.LoadCookie().TutorialCompleted);
        Assert.False(PhotonNetwork.offlineMode);
        Play("click CloseTutorialCompleted\nwait 1");
        Assert.Equal(MenuManager.MenuType.Main, MenuManager.Get.CurrentMenu);

        Restart();
        Engine.Run(1);
        // With the cookie set, Play joins an open online room without the tutorial and away from
        // the tutorial spawn.
        Play("click Play\nwait 3");
        Assert.False(PhotonNetwork.offlineMode);
        Assert.True(PhotonNetwork.connected);
        Assert.True(PhotonNetwork.room.IsOpen);
        Assert.False(SpawnManager.Get.GameTutorial.enabled);
        Assert.NotEqual(new Vector3(0, 0, -250), Game.Get.MyPlayer.transform.position);
    }

    [Fact]
    public void AStepEndsNearItsPointOrOnceItsTargetIsGone()
    {
        Start();
        Engine.Run(1);
        Play("click Region eu\nwait 2");
        PlayerController player = Game.Get.MyPlayer;
        GameTutorialStep[] steps = SpawnManager.Get.GameTutorial.Steps;

        // At 3.3 units away step 0 does not end, but at 3.1 it does, so its reach lies between the
        // two.
        player.transform.position = steps[0].Position + new Vector3(0, 0, 3.3f);
        Play("wait 0.2");
        Assert.Equal(1, StepsStarted);
        player.transform.position = steps[0].Position + new Vector3(0, 0, 3.1f);
        Play("wait 0.2");
        Assert.Equal(2, StepsStarted);

        player.transform.position = steps[1].Position;
        Play("wait 0.2");
        Assert.Equal(3, StepsStarted);
        // A target step waits for its target, wherever the player stands.
        player.transform.position = steps[2].Position + new Vector3(0, 0, 40);
        Play("wait 0.5");
        Assert.Equal(3, StepsStarted);
        // Deactivating the target ends the step even with the player 40 units away.
        steps[2].Target.SetActive(false);
        Play("wait 0.2");
        Assert.Equal(4, StepsStarted);
    }
}
