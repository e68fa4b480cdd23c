/*
 * Match tests driven through StartMatch and Play: a full life from spawn to the results and back
 * to the menu, the scoreboard, results screens and sign-in from them, the leader's crown time,
 * medal pickups, damage rules, the object pool, projectiles and pickups, the move joystick, and
 * weapon timing. Screen reads the on-screen text, so assertions look for labels such as "Kills:
 * 1". DieIntoTheCountedResults is the shared way to reach a results screen that has finished
 * counting.
 */
using Facebook.Unity;
using System.Linq;
using UnityEngine;
using Xunit;

public class MatchTests : GameTest
{
    [Fact]
    public void PlayerMovesShootsABotDeadPicksUpAndDiesIntoTheResults()
    {
        // One bot in the room, so that nobody else takes its kill.
        int maxBots = Game.MAX_IA;
        // The cap is restored in finally, so a failing assertion does not leave the lowered value
        // to the tests that run after this one.
        Game.MAX_IA = 2;
        try
        {
            PlayOneLife();
        }
        finally
        {
            Game.MAX_IA = maxBots;
        }
    }

    void PlayOneLife()
    {
        PlayerController player = StartMatch();
        // The player must stand within 1 unit of one of the spawn points.
        Assert.Contains(SpawnManager.Get.PlayerSpawnPositions.Cast<Transform>(), t => (t.position - player.transform.position).magnitude < 1);
        Assert.Contains("WeaponName: Pistol", Screen());

        Vector3 start = player.transform.position;
        Play("hold right 1");
        // Holding right for one second must carry the player more than 40 units along x.
        Assert.True(player.transform.position.x - start.x > 40);

        // A bot joins within 5 seconds; it is put to sleep in front of the player.
        Play("wait 4");
        PlayerController bot = LobbyRoom.Get.Players.First(p => p.IsIA).Player;
        bot.Sleep(60);
        // The sleeping bot is put 40 units along x and the player is turned to face +x, so its
        // fire goes straight at the bot.
        bot.transform.position = player.transform.position + new Vector3(40, 0, 0);
        player.transform.rotation = Quaternion.LookRotation(Vector3.right);

        Play("hold fire 0.5");
        Assert.True(bot.Shield < bot.MaxShield);
        // Firing must have changed the ammo text from its starting value.
        Assert.NotEqual("12", Find<UIWeaponGame>().AmmoCount.text);
        // Up to 20 more half-second bursts, 10 seconds in all, stop as soon as the bot is dead.
        for (int i = 0; i < 20 && bot.State == PlayerController.PlayerState.Alive; i++) Play("hold fire 0.5");
        Assert.Equal(PlayerController.PlayerState.Dead, bot.State);
        LobbyPlayer me = player.LobbyPlayer;
        Assert.Equal(1, me.Stats.Kills);
        // One kill and a score equal to KILL_SCORE mean nothing else scored in between.
        Assert.Equal(PlayerController.KILL_SCORE, me.Stats.Score);
        string screen = Screen();
        Assert.Contains("Streak: Enemy killed", screen);
        Assert.Contains("Text: " + me.Nickname + " > " + bot.LobbyPlayer.Nickname, screen);
        Assert.Contains("Name: " + me.Nickname, screen);

        // The DamageUp pickup is made at the player's own position so it is taken at once; the
        // damage multiplier then reads 1.5.
        GameObject pickup = PhotonNetwork.InstantiateSceneObject("DamageUp", player.transform.position, Quaternion.identity, 0, new object[] { -1 });
        Play("wait 0.2");
        Assert.False(pickup.activeSelf);
        Assert.Equal(1.5f, player.Weapon.DamageMultiplier);

        Play("click Dash");
        // A dash just used leaves the dash ratio below 1.
        Assert.True(player.DashRatio < 1);
        Play("click Pause");
        Assert.True(Game.Get.Paused);
        Assert.True(Find<UIGameCamera>().PausePanel.enabled);
        Play("click Resume");
        Assert.False(Game.Get.Paused);

        // Killed by the bot, back in the game: the results screen tells the game.
        Play("wait 2");
        // The bot is looked up again because a dead bot comes back with a new PlayerController, as
        // ArenaTests.BotsJoinUpToTheCapAndADeadBotComesBack shows.
        bot = LobbyRoom.Get.Players.First(p => p.IsIA).Player;
        Assert.Equal(PlayerController.PlayerState.Alive, bot.State);
        // 500 damage from the bot kills the player and makes the bot the killer named on the
        // results.
        player.Hit(bot, 500, Vector3.zero);
        Play("wait 5");
        Assert.Equal(MenuManager.MenuType.Results, MenuManager.Get.CurrentMenu);
        screen = Screen();
        Assert.Contains("Kills: 1", screen);
        Assert.Contains("Score: 10", screen);
        Assert.Contains("KilledBy: Killed by " + bot.LobbyPlayer.Nickname, screen);
        // The experience gain must be a positive whole number: a plus sign, a first digit from 1
        // to 9, any further digits, then "xp".
        Assert.Matches("ExperienceGain: \\+[1-9][0-9]*xp", screen);

        // Two Respawn clicks, each followed by a wait, must bring a new local player that is a
        // different object from the one that died.
        Play("click Respawn\nwait 3\nclick Respawn\nwait 2");
        Assert.NotNull(Game.Get.MyPlayer);
        Assert.NotSame(player, Game.Get.MyPlayer);
        // Pause, Quit and two Menu clicks, with their waits, lead back to the main menu and leave
        // the client disconnected from the network.
        Play("click Pause\nclick Quit\nwait 2\nclick Menu\nwait 3\nclick Menu\nwait 1");
        Assert.Equal(MenuManager.MenuType.Main, MenuManager.Get.CurrentMenu);
        Assert.False(PhotonNetwork.connected);
    }

    [Fact]
    public void LeftShiftShowsTheScoreboardsRowsAndADeathStillBringsTheResults()
    {
        PlayerController player = StartMatch();
        Play("wait 4\ndown LeftShift\nwait 0.2");
        // While LeftShift is held the scoreboard's rows show, "Deaths: 0" among them, and
        // releasing the key hides them.
        Assert.Contains("Deaths: 0", Screen());
        Play("up LeftShift");
        Assert.DoesNotContain("Deaths: 0", Screen());

        player.Hit(null, 1000, Vector3.zero);
        Play("wait 5");
        Assert.Equal(MenuManager.MenuType.Results, MenuManager.Get.CurrentMenu);
    }

    static void DieIntoTheCountedResults(PlayerController player)
    {
        // This runs at most 40 rounds of half a second, 20 seconds in all; the player is checked
        // for null because a dead body may already be destroyed, and it is hit only while alive.
        for (int i = 0; i < 40 && MenuManager.Get.CurrentMenu != MenuManager.MenuType.Results; i++)
        {
            if (player != null && player.State == PlayerController.PlayerState.Alive) player.Hit(null, 1000, Vector3.zero);
            Play("wait 0.5");
        }
        // The screen swipes in, then counts.
        Play("wait 1");
        // At most 40 more half-second rounds are given for the count to finish, and the assertion
        // after the loop fails the test if Ready never became true.
        for (int i = 0; i < 40 && !Find<UIResults>().Ready; i++) Play("wait 0.5");
        Assert.True(Find<UIResults>().Ready);
    }

    [Fact]
    public void ThePlayerGoneMidReloadHidesItsBarAndTheCountedResultsSignInWithFacebookOrGoogle()
    {
        PlayerController player = StartMatch();
        Play("wait 4");
        Weapon weapon = player.Weapon;
        while (weapon.Ammo > 0) weapon.FireRPC(weapon.BulletAnchor.transform.position, Vector3.forward, PhotonNetwork.ServerTimestamp);
        Play("wait 0.1");
        GameObject bar = Find<UIPlayerCanvas>().ReloadBar;
        Assert.True(bar.activeSelf);
        DieIntoTheCountedResults(player);
        // After the death the bar must be hidden, even though the reload was cut short.
        Assert.False(bar.activeSelf);

        Play("click Facebook\nwait 1");
        Assert.False(PlayerData.Get.IsGuest);
        // Signing in with Facebook turns the guest account into one whose CustomId is the Facebook
        // user id.
        Assert.Equal(FB.UserId, PlayerData.Get.CustomId);

        Play("click Play\nwait 2");
        DieIntoTheCountedResults(Game.Get.MyPlayer);
        // PlayAsGoogleUser sets a Google user for the sign-in, and the account's new name must
        // start with the prefix built from that user.
        PlayAsGoogleUser("click Google\nwait 1");
        Assert.StartsWith("bob#", PlayerData.Get.Name);
    }

    [Fact]
    public void OnePadPressActsOnceOnResultsThatEarlierDeathsLeftByTouch()
    {
        PlayerController player = StartMatch();
        Play("wait 4");
        // The results are reached twice, the second time after a respawn, before the pad is
        // pressed.
        DieIntoTheCountedResults(player);
        Play("click Respawn\nwait 2");
        DieIntoTheCountedResults(Game.Get.MyPlayer);
        // One respawn plays the start sound twice: the results' own and the matchmaking's.
        Play("key JoystickButton0");
        // Exactly two sources playing the start sound mean the one pad press acted once; a press
        // acting twice would start more.
        Assert.Equal(2, Object.FindObjectsOfType<AudioSource>().Count(a => a.clip.name == SoundNames.UI_STARTGAME));
    }

    [Fact]
    public void TheLeadersTimeWithTheCrownShowsInTheResultsAndOnItsBoard()
    {
        PlayerController player = StartMatch();
        player.Immune = true;
        // A score equal to LeaderScore, followed by reordering the players, makes the local player
        // the leader.
        player.LobbyPlayer.Stats.Score = TitleData.Get.ScoreXP.LeaderScore;
        LobbyRoom.Get.OrderPlayersByScore();
        Assert.True(player.LobbyPlayer.IsLeader);
        Play("wait 3.5");
        player.Immune = false;
        player.Hit(null, 1000, Vector3.zero);
        Play("wait 6");
        // The player held the crown for about 3.5 seconds, which the results show in whole seconds
        // as 00:03.
        Assert.Contains("LeaderboardTime: 00:03", Screen());
        // Two Menu clicks, the leaderboards toggle and the TimeWithCrown board, each with its
        // wait, reach the board where the player's own stat shows the same time.
        Play("click Menu\nwait 3\nclick Menu\nwait 2\nclick LeaderboardsToggle\nwait 1\nclick TimeWithCrown\nwait 1");
        Assert.Contains("OwnStat: 00:03", Screen());
    }

    [Fact]
    public void AnEnemysMedalPickedUpCountsOnTheHudAndIsThePlayersAtTheNextStart()
    {
        PlayerController player = StartMatch();
        int medals = PlayerData.Get.Currencies.Medals;
        PowerUp medal = null;
        // Up to 40 enemies are made 150 units ahead on z, each set to always drop and killed at
        // once, until one drop is a medal; if none is, medal stays null and the move below throws.
        for (int i = 0; i < 40 && medal == null; i++)
        {
            GameObject enemy = PhotonNetwork.InstantiateSceneObject("Kamikaze", player.transform.position + new Vector3(0, 0, 150), Quaternion.identity, 0, new object[] { 0, 0 });
            enemy.GetComponent<IAController>().DropChance = 1;
            enemy.GetComponent<IAController>().Hit(player, 1000, Vector3.zero);
            Play("wait 0.1");
            medal = Game.Get.PowerUpsRoot.GetComponentsInChildren<PowerUp>().FirstOrDefault(p => p.PowerUpType == PowerUp.Type.Medal);
        }
        player.transform.position = medal.transform.position;
        Play("wait 1");
        Assert.Contains("Medals: 5", Screen());
        // The medal is worth 5, shown on the HUD and added to the currency, and after Restart the
        // new total is still there.
        Assert.Equal(medals + 5, PlayerData.Get.Currencies.Medals);
        Restart();
        Engine.Run(1);
        Assert.Equal(medals + 5, PlayerData.Get.Currencies.Medals);
    }

    [Fact]
    public void ShieldTakesDamageFirstSpawnProtectsAndZeroHpKillsForTheAttacker()
    {
        PlayerController player = StartMatch();
        // Just spawned: no damage yet.
        Assert.True(player.IsInvincible);
        player.Hit(null, 30, Vector3.zero);
        Assert.Equal(player.MaxShield, player.Shield);

        Play("wait 4");
        PlayerController bot = LobbyRoom.Get.Players.First(p => p.IsIA).Player;
        bot.Sleep(60);
        Play("wait 2.5");
        float hp = bot.HP;

        // A bot that another client owns still takes this client's hit.
        bot.MyPhotonView.ownerId = PhotonNetwork.player.ID + 1;
        bot.Hit(player, 30, Vector3.zero);
        // The 30 damage comes off the shield only; HP is untouched.
        Assert.Equal(bot.MaxShield - 30, bot.Shield);
        Assert.Equal(hp, bot.HP);
        bot.MyPhotonView.ownerId = 0;
        bot.Hit(player, 30, Vector3.zero);
        Assert.Equal(0, bot.Shield);
        // The second 30 meets a shield of MaxShield - 30, empties it and sends 10 to HP, so these
        // assertions hold together only when MaxShield is 50.
        Assert.Equal(hp - 10, bot.HP);

        bot.Immune = true;
        bot.Hit(player, 1000, Vector3.zero);
        // While the bot is immune, even 1000 damage leaves its HP unchanged.
        Assert.Equal(hp - 10, bot.HP);
        bot.Immune = false;

        bot.Hit(player, 1000, Vector3.zero);
        Assert.Equal(PlayerController.PlayerState.Dead, bot.State);
        // HP stops at 0 rather than going negative, and the kill is credited: one kill for the
        // player, the player's nickname as killer, one death for the bot, and the bot removed from
        // Game.Get.Players.
        Assert.Equal(0, bot.HP);
        Assert.Equal(1, player.LobbyPlayer.Stats.Kills);
        Assert.Equal(player.LobbyPlayer.Nickname, bot.LobbyPlayer.Stats.Killer);
        Assert.Equal(1, bot.LobbyPlayer.Stats.Deaths);
        Assert.DoesNotContain(bot, Game.Get.Players);
    }

    [Fact]
    public void PoolHandsBackAReleasedInstanceAndDestroysWhatItDidNotMake()
    {
        StartMatch();
        GameObject prefab = Prefabs.Fx;
        GameObject first = PoolManager.Get.GetObject(prefab);
        PoolManager.Get.Release(first);
        Assert.False(first.activeSelf);
        GameObject again = PoolManager.Get.GetObject(prefab);
        // A released instance is deactivated, and the next GetObject for that prefab hands back
        // the same object, active again.
        Assert.Same(first, again);
        Assert.True(again.activeSelf);
        // While that instance is out, another request makes a different object.
        Assert.NotSame(again, PoolManager.Get.GetObject(prefab));

        PoolManager.Get.ReleaseDelayed(again, 1);
        Play("wait 0.5");
        Assert.True(again.activeSelf);
        Play("wait 0.6");
        // Released with a one-second delay, the object is still active at 0.5 seconds and inactive
        // by 1.1.
        Assert.False(again.activeSelf);

        GameObject stranger = new GameObject("Stranger");
        PoolManager.Get.Release(stranger);
        // Releasing an object the pool did not make destroys it; Unity completes a destroy at the
        // end of the frame, so one step is needed before the object reads as null.
        Engine.Step();
        Assert.True(stranger == null);
    }

    [Fact]
    public void AShellPastItsRangeAsItsTimeEndsExplodesOnceAndAPickupExpiredForAnotherClientLetsItsWeaponGo()
    {
        PlayerController player = StartMatch();
        player.Immune = true;
        GameObject shellPrefab = Prefabs.Weapons.First(w => w.name == "Rocket").GetComponent<Weapon>().Projectile;
        GameObject shell = PoolManager.Get.GetObject(shellPrefab, new Vector3(0, 300, 0), Quaternion.identity, string.Empty);
        Projectile projectile = shell.GetComponent<Projectile>();
        projectile.Owner = player;
        projectile.Weapon = player.Weapon;
        // A huge speed and a lifetime of 0 make the shell reach the end of its range and the end
        // of its time in the same first step.
        projectile.Speed = 100000;
        projectile.LifeTime = 0;
        projectile.Init(Vector3.forward);
        Engine.Step();
        Assert.False(shell.activeSelf);
        // Exactly one active Bomb shows the shell exploded once, not once for its range and again
        // for its time.
        Assert.Single(Object.FindObjectsOfType<Bomb>(), b => b.gameObject.activeInHierarchy);

        // The pickup of another client expires here and the next one takes the same weapon from the pool.
        GameObject expired = PhotonNetwork.InstantiateSceneObject("WeaponPickup", new Vector3(200, 0, 200), Quaternion.identity, 0, new object[] { -1, 0, Vector3.zero, 0.1f });
        // The pickup is given another client's owner id, so it expires as a pickup owned by
        // another client.
        expired.GetComponent<PhotonView>().ownerId = PhotonNetwork.player.ID + 1;
        Play("wait 0.3");
        GameObject next = PhotonNetwork.InstantiateSceneObject("WeaponPickup", new Vector3(-200, 0, 200), Quaternion.identity, 0, new object[] { -1, 0, Vector3.zero, 30f });
        Play("wait 0.2");
        // The next pickup must still carry a Weapon after the other client's pickup has expired.
        Assert.NotNull(next.GetComponentInChildren<Weapon>());
    }

    [Fact]
    public void TheMoveJoystickGoesUnderAPressWithinTheCanvasAndNotPastIt()
    {
        StartMatch();
        ReplaceJoystick move = Object.FindObjectsOfType<ReplaceJoystick>().First(j => !j.AnchoredOnRight);
        // The press is 5 units below the canvas's top edge of 1080.
        move.OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(1500, 1075) });
        // The canvas is 1920 by 1080, as the screen: the joystick's rim is under the press.
        Assert.True(move.Joystick.anchoredPosition.x > 1350);
        // The joystick follows the press along x but stays at least 62 units under the top, so it
        // does not go past the canvas.
        Assert.True(move.Joystick.anchoredPosition.y < 1080 - 62);
    }

    [Fact]
    public void WeaponFiresOnceAFirePeriodAndReloadsWhenEmpty()
    {
        PlayerController player = StartMatch();
        Weapon weapon = player.Weapon;
        Assert.True(weapon.IsReady);
        weapon.FireRPC(weapon.BulletAnchor.transform.position, Vector3.forward, PhotonNetwork.ServerTimestamp);
        Assert.Equal(weapon.Config.Ammo - 1, weapon.Ammo);
        Assert.False(weapon.IsReady);
        // The wait is formatted with the invariant culture, so its decimal separator is a dot on
        // every machine when the command text is read.
        Play("wait " + (weapon.Config.FirePeriod + 0.05f).ToString(System.Globalization.CultureInfo.InvariantCulture));
        Assert.True(weapon.IsReady);

        while (weapon.Ammo > 0) weapon.FireRPC(weapon.BulletAnchor.transform.position, Vector3.forward, PhotonNetwork.ServerTimestamp);
        Assert.True(weapon.Reloading);
        Play("wait 1");
        // One second after the clip is emptied the weapon is still not ready, and by 1.6 seconds
        // the reload has ended with a full clip.
        Assert.False(weapon.IsReady);
        Play("wait 0.6");
        Assert.False(weapon.Reloading);
        Assert.Equal(weapon.Config.Ammo, weapon.Ammo);
    }
}
