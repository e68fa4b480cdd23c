/*
 * Tests for the arena: the pathfinding graph built from circles, spawners and their squad timing,
 * enemy behaviour and drops, bots filling the room, lava, and perks. The pathfinding cases build a
 * Pathfind component directly through Circles. The other cases start a match through
 * GameTest.StartMatch, drive it with Play commands and find spawners by name through Spawner.
 * Spawner timings are checked as windows between two waits, so each assertion holds anywhere
 * inside the window rather than at one exact moment.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ArenaTests : GameTest
{
    /// <summary>
    /// Spawners are matched by object name, "Spawner" followed by the index; First throws if no
    /// spawner in the scene has that name.
    /// </summary>
    static IASpawner Spawner(int index) { return Object.FindObjectsOfType<IASpawner>().First(s => s.name == "Spawner" + index); }

    /// <summary>The pathfinding of circles of radius 30 at these centres, as an arena's holds it.</summary>
    static void Circles(uint mapRadius, params (int, int)[] centres)
    {
        // The object is made inactive before the component is added, so Unity holds back the
        // component's Awake and OnEnable until SetActive(true) below, by which time MapRadius and
        // Nodes are already set.
        var go = new GameObject("Pathfind");
        go.SetActive(false);
        Pathfind pathfind = go.AddComponent<Pathfind>();
        pathfind.MapRadius = mapRadius;
        // Each centre's second coordinate becomes the node's y; the U test below expects the path
        // over the top arm, at 100, to come back as a world z above 90.
        pathfind.Nodes = centres.Select(p => new Node(new Vector2(p.Item1, p.Item2), 30)).ToList();
        go.SetActive(true);
    }

    [Fact]
    public void PathGoesRoundTheGapOfTheCirclesAndThereIsNoneToAPointOutside()
    {
        // A U of circles: the way from one arm to the other goes over the top.
        Circles(200, (0, 0), (0, 50), (0, 100), (50, 100), (100, 100), (100, 50), (100, 0));

        // Neighbouring centres are 50 apart, less than the 60 that two radii of 30 span, so the
        // seven circles overlap in a chain from (0,0) over the top to (100,0), while the 100
        // straight across is not bridged.
        List<Vector3> path = Pathfind.Get.FindPath(new Vector3(0, 0, 0), new Vector3(100, 0, 0));
        Assert.Equal(8, path.Count);
        Assert.Equal(new Vector3(0, 0, 0), path.First());
        Assert.Equal(new Vector3(100, 0, 0), path.Last());
        Assert.True(path.Max(p => p.z) > 90);
        // Every step stays under 60, so the path never jumps further than two overlapping radii
        // reach.
        for (int i = 1; i < path.Count; i++) Assert.True((path[i] - path[i - 1]).magnitude < 60);

        // (50,0) is 50 from both (0,0) and (100,0) and further still from every other centre, so
        // it lies outside all the circles and no path reaches it.
        Assert.Empty(Pathfind.Get.FindPath(new Vector3(0, 0, 0), new Vector3(50, 0, 0)));
    }

    [Fact]
    public void OnlyTheLargestGroupOfCirclesIsKeptAndAPointByADroppedOneHasNoPath()
    {
        // A triangle of three circles, then a row of four apart from it: the row is kept.
        Circles(1000, (0, 0), (50, 0), (25, 43), (300, 0), (350, 0), (400, 0), (450, 0));

        // Both ends are centres in the kept row of four.
        Assert.Equal(5, Pathfind.Get.FindPath(new Vector3(300, 0, 0), new Vector3(450, 0, 0)).Count);
        // Both points are centres of the dropped triangle, so neither is on the graph and the
        // result is empty.
        Assert.Empty(Pathfind.Get.FindPath(new Vector3(0, 0, 0), new Vector3(50, 0, 0)));
    }

    [Fact]
    public void SpawnersOfALevelLoadedAnewSendTheirSquadsAfterTheirDelay()
    {
        PlayerController player = StartMatch();
        player.Immune = true;
        // Squads until late in the level: each one is killed, and the next comes after the cooldown.
        while (Time.timeSinceLevelLoad < 45)
        {
            // Killing the squad every second keeps spawner 0 cycling through its delay and
            // cooldowns until 45 seconds into the level.
            foreach (IAController enemy in Spawner(0).SpawnTransorm.GetComponentsInChildren<IAController>()) enemy.Kill(string.Empty);
            Play("wait 1");
        }

        // Restart reloads the scene on the same data folder; the later check shows the spawner
        // sends a squad in the new level rather than keeping the first level's timing.
        Restart();
        Engine.Run(1);
        Play("click Play\nwait 2");
        Game.Get.MyPlayer.Immune = true;
        Play("wait 12");
        Assert.True(Spawner(0).SpawnTransorm.childCount > 0);
    }

    [Fact]
    public void SpawnerSendsASquadAfterItsDelayAndTheNextOnceItsCooldownHasPassed()
    {
        PlayerController player = StartMatch();
        player.Immune = true;
        IASpawner spawner = Spawner(0);
        // Its delay counts from the arena's start, its cooldown from the level's.
        Play("wait 8");
        // StartMatch has already run about 3.5 seconds, so 8 more is still before the first squad
        // and 5 more is past it, which brackets the delay.
        Assert.Equal(0, spawner.SpawnTransorm.childCount);

        Play("wait 5");
        Assert.True(spawner.SpawnTransorm.childCount > 0);

        // Once its enemies are dead it waits the cooldown.
        foreach (IAController enemy in spawner.SpawnTransorm.GetComponentsInChildren<IAController>()) enemy.Kill(string.Empty);
        Play("wait 0.5");
        // Killed enemies leave the spawn transform within half a second, so the count is back to 0
        // before the cooldown matters.
        Assert.Equal(0, spawner.SpawnTransorm.childCount);
        Play("wait 12");
        Assert.Equal(0, spawner.SpawnTransorm.childCount);
        Play("wait 4");
        // No squad at 12.5 seconds after the kill and a squad by 16.5 seconds brackets the
        // cooldown.
        Assert.True(spawner.SpawnTransorm.childCount > 0);
    }

    [Fact]
    public void EnemiesChaseThePlayerHurtItAndDieUnderItsFireDroppingPickups()
    {
        PlayerController player = StartMatch();
        // 13 seconds is past the spawner's first squad, as the timing test above shows.
        Play("wait 13");
        // A kamikaze chases; a shooter that sees the player stops to fire.
        IAController enemy = Spawner(0).SpawnTransorm.GetComponentsInChildren<KamikazeIA>().First();
        // Putting the kamikaze 80 units away along x gives a known starting distance; a second
        // later it must be alive and at least 20 units nearer.
        enemy.transform.position = player.transform.position + new Vector3(80, 0, 0);
        float distance = (enemy.transform.position - player.transform.position).magnitude;
        Play("wait 1");
        Assert.True(enemy.HP > 0);
        Assert.True((enemy.transform.position - player.transform.position).magnitude < distance - 20);

        // A drop chance of 1 makes the kill always leave a pickup, and y is zeroed because the
        // pickup is looked for on the ground plane at the spot of the death.
        enemy.DropChance = 1;
        Vector3 death = enemy.transform.position;
        death.y = 0;
        enemy.Hit(player, 1000, Vector3.zero);
        Play("wait 0.2");
        // Comparing with null uses Unity's equality, which is true once the object has been
        // destroyed.
        Assert.True(enemy == null);
        Assert.Contains(Game.Get.PowerUpsRoot.GetComponentsInChildren<PowerUp>(), p => (p.transform.position - death).magnitude < 1);
        Assert.True(GameData.Get.GetEnemiesKilled() >= 1);
    }

    [Fact]
    public void AShootingEnemyThatSeesThePlayerFiresAndHits()
    {
        PlayerController player = StartMatch();
        Play("wait 3");
        // The shooter is placed 80 units from the player; the object array is the instantiation
        // data sent with it.
        GameObject shooter = PhotonNetwork.InstantiateSceneObject("Shooter", player.transform.position + new Vector3(80, 0, 0), Quaternion.identity, 0, new object[] { 0, 0 });
        Weapon weapon = shooter.GetComponentInChildren<Weapon>();
        float shield = player.Shield;
        Play("wait 3");
        // Either the clip is below its configured size or the weapon is reloading; both show that
        // at least one shot was fired.
        Assert.True(weapon.Ammo < weapon.Config.Ammo || weapon.Reloading);
        Assert.True(player.Shield < shield);
    }

    [Fact]
    public void BotsJoinUpToTheCapAndADeadBotComesBack()
    {
        StartMatch();
        Play("wait 40");
        // After 40 seconds the room holds Game.MAX_IA players in all, the local player included.
        Assert.Equal(Game.MAX_IA, LobbyRoom.Get.Players.Count);

        LobbyPlayer bot = LobbyRoom.Get.Players.First(p => p.IsIA);
        PlayerController body = bot.Player;
        // A null attacker dealing 1000 damage kills the bot's body outright.
        body.Hit(null, 1000, Vector3.zero);
        Play("wait 0.1");
        Assert.Equal(PlayerController.PlayerState.Dead, body.State);
        Play("wait 2");
        Assert.Contains(bot, LobbyRoom.Get.Players);
        // The same LobbyPlayer stays in the room but is given a new PlayerController, alive.
        Assert.NotSame(body, bot.Player);
        Assert.Equal(PlayerController.PlayerState.Alive, bot.Player.State);
    }

    [Fact]
    public void LavaHurtsWhoeverStandsInItAndThePerkHitsTheEnemies()
    {
        PlayerController player = StartMatch();
        Play("wait 2");
        // Standing for one second on the first LavaPuddle found must cost shield.
        player.transform.position = Object.FindObjectOfType<LavaPuddle>().transform.position;
        float shield = player.Shield;
        Play("wait 1");
        Assert.True(player.Shield < shield);
        player.transform.position = Vector3.zero;
        player.Immune = true;

        Play("wait 10");
        IAController enemy = Spawner(0).SpawnTransorm.GetComponentsInChildren<IAController>().First();
        // The enemy is put to sleep so it stays where it is placed, 60 units along x, and the
        // player is turned to face it.
        enemy.Sleep(30);
        enemy.transform.position = player.transform.position + new Vector3(60, 0, 0);
        player.transform.rotation = Quaternion.LookRotation(Vector3.right);
        float hp = enemy.HP;
        Assert.True(Commands.Click("Ultimate"));
        Play("wait 2");
        Assert.False(Ultimate.Get.IsReady);
        // The ultimate may kill the enemy, which destroys it, so either a destroyed enemy or lower
        // HP counts as a hit.
        Assert.True(enemy == null || enemy.HP < hp);
    }

    static Perk UsePerk(string skin, PlayerController user, bool local, Vector3 end)
    {
        // As PlayerController.UsePerk does, with the skin's perk and the side of the client.
        GameObject go = PoolManager.Get.GetObject(Prefabs.Skins.First(s => s.Name == skin).Perk.Prefab, user.transform.position, user.transform.rotation, string.Empty);
        Perk perk = go.GetComponent<Perk>();
        // IsLocal is set before Init, so the perk already knows which side it runs on when it
        // starts.
        perk.IsLocal = local;
        perk.Init(user, user.WeaponAnchor.position, end);
        return perk;
    }

    [Fact]
    public void AVolleyPlayedForAnotherClientLeavesTheLocalInputAloneAndTakesItsMarksAway()
    {
        PlayerController player = StartMatch();
        player.Immune = true;
        Play("wait 4");
        PlayerController bot = LobbyRoom.Get.Players.First(p => p.IsIA).Player;
        bot.Sleep(60);
        bot.Immune = true;
        IAController enemy = PhotonNetwork.InstantiateSceneObject("Kamikaze", bot.transform.position + new Vector3(40, 0, 0), Quaternion.identity, 0, new object[] { 0, 0 }).GetComponent<IAController>();
        enemy.Immune = true;
        Play("wait 0.1");

        // Input is blocked before the perk is used, so the later check can see whether the remote
        // volley changed it.
        Game.Get.InputBlocked = true;
        Perk volley = UsePerk("Cowboy", bot, false, bot.transform.position);
        Play("wait 0.5");
        // Marks are counted as children named "CowboyTarget" under the enemy's billboard.
        System.Func<int> marks = () => enemy.Billboard.Cast<Transform>().Count(t => t.name == "CowboyTarget");
        Assert.Equal(1, marks());
        Play("wait 4");
        // Four seconds later the volley has gone inactive, input is still blocked, and the mark it
        // placed is gone.
        Assert.False(volley.gameObject.activeSelf);
        Assert.True(Game.Get.InputBlocked);
        Assert.Equal(0, marks());
    }

    [Fact]
    public void AGrenadeAndASquadTakenAgainFromThePoolFlyAndStandAsTheFirstTime()
    {
        PlayerController player = StartMatch();
        player.Immune = true;
        // Both rounds run identical checks, so whatever the first round leaves behind must not
        // change how the second behaves.
        for (int use = 0; use < 2; use++)
        {
            Perk grenade = UsePerk("MIB", player, true, player.transform.position + new Vector3(100, 0, 0));
            Play("wait 0.2");
            Assert.True(grenade.gameObject.activeSelf);
            Play("wait 0.5");
            // The grenade, thrown 100 units ahead, is still active at 0.2 seconds and gone by 0.7.
            Assert.False(grenade.gameObject.activeSelf);

            UsePerk("MRT", player, true, player.transform.position + 100 * player.transform.forward);
            Play("wait 0.5");
            float[] sides = Object.FindObjectsOfType<MRTIA>().Where(u => u.gameObject.activeInHierarchy)
                .Select(u => Vector3.Dot(u.transform.position - player.transform.position, player.transform.right)).ToArray();
            Assert.Equal(2, sides.Length);
            // There must be exactly two active units, one more than 10 units to the left and one
            // more than 10 units to the right.
            Assert.True(sides.Min() < -10 && sides.Max() > 10);
            Play("wait 4");
        }
    }
}
