using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ArenaTests : GameTest
{
    static IASpawner Spawner(int index) { return Object.FindObjectsOfType<IASpawner>().First(s => s.name == "Spawner" + index); }

    [Fact]
    public void PathGoesRoundTheGapOfTheCirclesAndThereIsNoneToAPointOutside()
    {
        // A U of circles: the way from one arm to the other goes over the top.
        var go = new GameObject("Pathfind");
        go.SetActive(false);
        Pathfind pathfind = go.AddComponent<Pathfind>();
        pathfind.MapRadius = 200;
        pathfind.Nodes = new List<Node>();
        foreach (var p in new[] { (0, 0), (0, 50), (0, 100), (50, 100), (100, 100), (100, 50), (100, 0) })
            pathfind.Nodes.Add(new Node(new Vector2(p.Item1, p.Item2), 30));
        go.SetActive(true);

        List<Vector3> path = Pathfind.Get.FindPath(new Vector3(0, 0, 0), new Vector3(100, 0, 0));
        Assert.Equal(8, path.Count);
        Assert.Equal(new Vector3(0, 0, 0), path.First());
        Assert.Equal(new Vector3(100, 0, 0), path.Last());
        Assert.True(path.Max(p => p.z) > 90);
        for (int i = 1; i < path.Count; i++) Assert.True((path[i] - path[i - 1]).magnitude < 60);

        Assert.Empty(Pathfind.Get.FindPath(new Vector3(0, 0, 0), new Vector3(50, 0, 0)));
    }

    [Fact]
    public void SpawnerSendsASquadAfterItsDelayAndTheNextOnceItsCooldownHasPassed()
    {
        PlayerController player = StartMatch();
        player.Immune = true;
        IASpawner spawner = Spawner(0);
        // Its delay counts from the arena's start, its cooldown from the level's.
        Play("wait 8");
        Assert.Equal(0, spawner.SpawnTransorm.childCount);

        Play("wait 5");
        Assert.True(spawner.SpawnTransorm.childCount > 0);

        // Once its enemies are dead it waits the cooldown.
        foreach (IAController enemy in spawner.SpawnTransorm.GetComponentsInChildren<IAController>()) enemy.Kill(string.Empty);
        Play("wait 0.5");
        Assert.Equal(0, spawner.SpawnTransorm.childCount);
        Play("wait 12");
        Assert.Equal(0, spawner.SpawnTransorm.childCount);
        Play("wait 4");
        Assert.True(spawner.SpawnTransorm.childCount > 0);
    }

    [Fact]
    public void EnemiesChaseThePlayerHurtItAndDieUnderItsFireDroppingPickups()
    {
        PlayerController player = StartMatch();
        Play("wait 13");
        // A kamikaze chases; a shooter that sees the player stops to fire.
        IAController enemy = Spawner(0).SpawnTransorm.GetComponentsInChildren<KamikazeIA>().First();
        enemy.transform.position = player.transform.position + new Vector3(80, 0, 0);
        float distance = (enemy.transform.position - player.transform.position).magnitude;
        Play("wait 1");
        Assert.True(enemy.HP > 0);
        Assert.True((enemy.transform.position - player.transform.position).magnitude < distance - 20);

        enemy.DropChance = 1;
        Vector3 death = enemy.transform.position;
        death.y = 0;
        enemy.Hit(player, 1000, Vector3.zero);
        Play("wait 0.2");
        Assert.True(enemy == null);
        Assert.Contains(Game.Get.PowerUpsRoot.GetComponentsInChildren<PowerUp>(), p => (p.transform.position - death).magnitude < 1);
        Assert.True(GameData.Get.GetEnemiesKilled() >= 1);
    }

    [Fact]
    public void AShootingEnemyThatSeesThePlayerFiresAndHits()
    {
        PlayerController player = StartMatch();
        Play("wait 3");
        GameObject shooter = PhotonNetwork.InstantiateSceneObject("Shooter", player.transform.position + new Vector3(80, 0, 0), Quaternion.identity, 0, new object[] { 0, 0 });
        Weapon weapon = shooter.GetComponentInChildren<Weapon>();
        float shield = player.Shield;
        Play("wait 3");
        Assert.True(weapon.Ammo < weapon.Config.Ammo || weapon.Reloading);
        Assert.True(player.Shield < shield);
    }

    [Fact]
    public void BotsJoinUpToTheCapAndADeadBotComesBack()
    {
        StartMatch();
        Play("wait 40");
        Assert.Equal(Game.MAX_IA, LobbyRoom.Get.Players.Count);

        LobbyPlayer bot = LobbyRoom.Get.Players.First(p => p.IsIA);
        PlayerController body = bot.Player;
        body.Hit(null, 1000, Vector3.zero);
        Play("wait 0.1");
        Assert.Equal(PlayerController.PlayerState.Dead, body.State);
        Play("wait 2");
        Assert.Contains(bot, LobbyRoom.Get.Players);
        Assert.NotSame(body, bot.Player);
        Assert.Equal(PlayerController.PlayerState.Alive, bot.Player.State);
    }

    [Fact]
    public void LavaHurtsWhoeverStandsInItAndThePerkHitsTheEnemies()
    {
        PlayerController player = StartMatch();
        Play("wait 2");
        player.transform.position = Object.FindObjectOfType<LavaPuddle>().transform.position;
        float shield = player.Shield;
        Play("wait 1");
        Assert.True(player.Shield < shield);
        player.transform.position = Vector3.zero;
        player.Immune = true;

        Play("wait 10");
        IAController enemy = Spawner(0).SpawnTransorm.GetComponentsInChildren<IAController>().First();
        enemy.Sleep(30);
        enemy.transform.position = player.transform.position + new Vector3(60, 0, 0);
        player.transform.rotation = Quaternion.LookRotation(Vector3.right);
        float hp = enemy.HP;
        Assert.True(Commands.Click("Ultimate"));
        Play("wait 2");
        Assert.False(Ultimate.Get.IsReady);
        Assert.True(enemy == null || enemy.HP < hp);
    }
}
