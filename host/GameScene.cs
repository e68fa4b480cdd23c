// The scene GamePVPMobile (the match: Game, LobbyRoom, spawn points, the camera rig and the HUD)
// and the two arenas with their _Env scenes, as the editor would hold them.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Builds the match scene's objects straight into the open scene. Each builder call makes new root
/// objects, so calling one twice duplicates them.
/// </summary>
public static class GameScene
{
    public static void Build()
    {
        // The Game object gets its PhotonView when it is created, and the view id is fixed at 1
        // before Game is added beside it.
        GameObject gameObject = Go("Game", null, typeof(PhotonView));
        gameObject.GetComponent<PhotonView>().viewID = 1;
        Game game = gameObject.AddComponent<Game>();
        // Two pooled prefabs, Fx and Explosion, in that order.
        game.PoolObjects = new[] { Prefabs.Fx, Prefabs.Explosion };
        game.PowerUps = Prefabs.PowerUps;
        game.Medals = new List<GameObject>();
        // Six empty roots are made at the scene top and handed to Game as parents for players,
        // projectiles, enemies, power-ups, wave-only objects and scene objects.
        game.PlayersRoot = Go("Players").transform;
        game.ProjectilesRoot = Go("Projectiles").transform;
        game.EnemiesRoot = Go("Enemies").transform;
        game.PowerUpsRoot = Go("PowerUps").transform;
        game.WaveOnlyObjectsRoot = Go("WaveOnlyObjects").transform;
        game.SceneObjectsRoot = Go("SceneObjects").transform;

        // LobbyRoom is made at the root and no reference to it is kept here.
        new GameObject("LobbyRoom", typeof(LobbyRoom));

        SpawnManager spawns = new GameObject("SpawnManager").AddComponent<SpawnManager>();
        spawns.PlayerSpawnPositions = Go("PlayerSpawns", spawns.transform).transform;
        // Six spawn points, 150 or 200 units from the centre, all at height 0. Four sit at the
        // corners (±150, ±150) and two on the z axis at -200 and 200.
        Vector3[] points = { new Vector3(-150, 0, -150), new Vector3(150, 0, -150), new Vector3(-150, 0, 150), new Vector3(150, 0, 150), new Vector3(0, 0, -200), new Vector3(0, 0, 200) };
        // Children are named Spawn0 to Spawn5 in array order. Their localPosition is relative to
        // PlayerSpawns, which sits at SpawnManager's origin.
        for (int i = 0; i < points.Length; i++) Go("Spawn" + i, spawns.PlayerSpawnPositions).transform.localPosition = points[i];

        // The tutorial hangs under SpawnManager and is its GameTutorial.
        spawns.GameTutorial = Tutorial(spawns.transform);

        // The camera object is built with the camera and vignette components, tagged MainCamera,
        // and its Camera is switched off from the start.
        GameObject camera = Go("GameCamera", null, typeof(Camera), typeof(Colorful.FastVignette));
        camera.tag = "MainCamera";
        camera.GetComponent<Camera>().enabled = false;
        camera.AddComponent<FollowPlayer>();

        Pathfind pathfind = new GameObject("Pathfind").AddComponent<Pathfind>();
        // Pathfind gets a map radius of 300 and a minimum radius of 20.
        pathfind.MapRadius = 300;
        pathfind.MinRadius = 20;
        pathfind.Nodes = new List<Node>();
        // x and z each run -250, -150, -50, 50, 150, 250: six values, so the grid holds 6 × 6 = 36
        // nodes, 100 units apart. Each node is made with the second argument 70.
        for (int x = -250; x <= 250; x += 100)
            for (int z = -250; z <= 250; z += 100)
                pathfind.Nodes.Add(new Node(new Vector2(x, z), 70));

        // Hud returns the move joystick then the aim joystick, and Game keeps them in that order.
        game.Joysticks = Hud(game);
    }

    /// <summary>The first launch's match: move to the arrow, dash to it, take a weapon and shoot
    /// the target; its objects appear with the step.</summary>
    static GameTutorial Tutorial(Transform parent)
    {
        GameTutorial tutorial = Add<GameTutorial>("GameTutorial", parent);
        // The component starts disabled, and TutorialEnv and Arrow start inactive below, so
        // nothing of the tutorial shows until other code turns it on.
        tutorial.enabled = false;
        tutorial.SpawnTransform = Go("TutorialSpawn", tutorial.transform).transform;
        // The tutorial spawn is at z -250. The steps then advance to z -200, then z -150, then 60
        // units to either side of the centre line.
        tutorial.SpawnTransform.position = new Vector3(0, 0, -250);
        tutorial.TutorialEnv = Go("TutorialEnv", tutorial.transform);
        tutorial.TutorialEnv.SetActive(false);
        tutorial.Arrow = Go("Arrow", tutorial.transform);
        tutorial.Arrow.SetActive(false);
        tutorial.TutorialPrefab = Prefabs.TutorialStep;
        // Four steps in order: Move, Dash, Weapon, Shoot. Move, Dash and Weapon set BlockFire.
        // Weapon and Shoot set DestroyTarget and each name a SceneObject; Weapon is the only step
        // without an Anim.
        tutorial.Steps = new[]
        {
            new GameTutorialStep { Name = "Move", Position = new Vector3(0, 0, -200), Anim = TutorialAnim.Move, BlockFire = true },
            new GameTutorialStep { Name = "Dash", Position = new Vector3(0, 0, -150), Anim = TutorialAnim.Dash, BlockFire = true },
            new GameTutorialStep { Name = "Weapon", Position = new Vector3(-60, 0, -150), DestroyTarget = true, SceneObject = "WeaponPickup", BlockFire = true },
            new GameTutorialStep { Name = "Shoot", Position = new Vector3(60, 0, -150), DestroyTarget = true, SceneObject = "TutorialTarget", Anim = TutorialAnim.Shoot },
        };
        return tutorial;
    }

    static ReplaceJoystick[] Hud(Game game)
    {
        Transform hud = Go("GameCanvas", null, typeof(Canvas)).transform;
        // The HUD canvas is sized to 1920 × 1080.
        hud.GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
        UIGameCamera ui = hud.gameObject.AddComponent<UIGameCamera>();
        ui.GameCanvas = Go("InGame", hud);
        ui.PlayerCanvas = Go("Player", hud);
        // PausePanel has its own Canvas under the HUD. Its Resume, Quit and Restart buttons go to
        // UIGameCamera's handlers.
        ui.PausePanel = Add<Canvas>("PausePanel", hud);
        ui.PausePanel.gameObject.AddComponent<PanelPause>();
        Button("Resume", ui.PausePanel.transform, ui.OnClickResume);
        Button("Quit", ui.PausePanel.transform, ui.OnClickQuit);
        Button("Restart", ui.PausePanel.transform, ui.OnClickPlay);
        // These lambdas look up Game.Get and MyPlayer only when clicked, not while the HUD is
        // built, when no player exists yet.
        ui.PauseButton = Button("Pause", ui.GameCanvas.transform, () => Game.Get.Pause()).gameObject;
        Button("Dash", ui.GameCanvas.transform, () => Game.Get.Dash());
        Button("Ultimate", ui.GameCanvas.transform, () => Game.Get.MyPlayer.UsePerk());
        ui.Reconnect = Go("ReconnectPanel", hud);
        Button("Disconnect", ui.Reconnect.transform, ui.OnClickDisconnect);
        // ReconnectPanel starts inactive. Commands.OnScreen needs isActiveAndEnabled, so
        // Disconnect cannot be clicked until the panel is activated.
        ui.Reconnect.SetActive(false);

        // Medals and the Weapon panel's three texts go under InGame, the GameCanvas.
        ui.Medals = Tmp("Medals", ui.GameCanvas.transform);
        UIWeaponGame weapon = Add<UIWeaponGame>("Weapon", ui.GameCanvas.transform);
        weapon.AmmoCount = Tmp("Ammo", weapon.transform);
        weapon.AmmoTotal = Tmp("AmmoTotal", weapon.transform);
        weapon.WeaponName = Tmp("WeaponName", weapon.transform);
        ui.MainWeapon = weapon;

        ui.KilledBy = Add<UIKilledBy>("KilledBy", ui.GameCanvas.transform);
        ui.KilledBy.KilledByPrefab = Prefabs.KilledBy;

        // Awake from the scene's start, so it hears the local player join.
        UIKillStreak streak = Add<UIKillStreak>("KillStreak", Go("KillStreakCanvas", null, typeof(Canvas)).transform);
        // KillStreak is parented under its own root canvas, KillStreakCanvas, not under the HUD.
        // Its one streak text and its score text are children of it.
        streak.TextFields = new[] { Tmp("Streak", streak.transform) };
        streak.Score = Tmp("StreakScore", streak.transform);

        LeaderBoard board = Add<LeaderBoard>("LeaderBoard", ui.GameCanvas.transform);
        // Eight rank slots, Rank1 to Rank8. Each has Name, Score and Position texts, and they are
        // not stored on the board here.
        for (int i = 0; i < 8; i++) Slot<LeaderBoardSlot>("Rank" + (i + 1), board.transform, s => { s.Name = Tmp("Name", s.transform); s.Score = Tmp("Score", s.transform); s.Rank = Tmp("Position", s.transform); });
        // The two team slots sit under InGame rather than the board, have no rank text, and are
        // the only slots stored on the board, as Teams.
        board.Teams = new[] { "Team1", "Team2" }.Select(n => Slot<LeaderBoardSlot>(n, ui.GameCanvas.transform, s => { s.Name = Tmp("Name", s.transform); s.Score = Tmp("Score", s.transform); })).ToArray();

        ui.Scoreboard = Go("Scoreboard", hud);
        ScoreBoard scores = Add<ScoreBoard>("Scores", ui.Scoreboard.transform);
        scores.RowFriend = Go("RowFriend", ui.Scoreboard.transform);
        // Eight rows, Row1 to Row8, each with Name, Score, Kills and Deaths texts under the Scores
        // object.
        for (int i = 0; i < 8; i++) Slot<ScoreBoardSlot>("Row" + (i + 1), scores.transform, s => { s.Name = Tmp("Name", s.transform); s.Score = Tmp("Score", s.transform); s.Kills = Tmp("Kills", s.transform); s.Deaths = Tmp("Deaths", s.transform); });
        // The scoreboard is hidden from the start.
        ui.Scoreboard.SetActive(false);

        Add<UIPlayerCanvas>("Reload", ui.PlayerCanvas.transform);
        Add<UIDash>("DashGauge", ui.GameCanvas.transform);
        Add<Ultimate>("Ultimate", ui.GameCanvas.transform);
        UIBuddyInfo buddy = Add<UIBuddyInfo>("BuddyInfo", ui.GameCanvas.transform);
        buddy.ProgressText = Tmp("Progress", buddy.transform);
        ui.BuddyInfo = buddy;

        // AllControls ends with six entries: move at index 0, aim at 1, then the empty
        // placeholders Control2 to Control5 at indices 2 to 5.
        ui.AllControls = new List<GameObject>();
        Transform controls = Go("Controls", hud).transform;
        ReplaceJoystick move = Joystick("Move", controls, false);
        ReplaceJoystick aim = Joystick("Aim", controls, true);
        ui.AllControls.Add(move.gameObject);
        ui.AllControls.Add(aim.gameObject);
        for (int i = 2; i < 6; i++) ui.AllControls.Add(Go("Control" + i, controls));
        // MiniMapFire is a TouchInput under Controls and is handed to Game rather than to the HUD.
        game.MiniMapFire = Add<TouchInput>("MiniMapFire", controls);

        ui.TutorialPanel = Go("TutorialPanel", hud).transform;
        // The order here matters: Game.Joysticks holds move at 0 and aim at 1.
        return new[] { move, aim };
    }

    /// <summary>
    /// Adds T on a new named child, lets fill make and wire the slot's text children, and returns
    /// the slot.
    /// </summary>
    static T Slot<T>(string name, Transform parent, System.Action<T> fill) where T : Component
    {
        T slot = Add<T>(name, parent);
        fill(slot);
        return slot;
    }

    /// <summary>A touch area with its ETC joystick; the arrow keys drive the move joystick.</summary>
    static ReplaceJoystick Joystick(string name, Transform parent, bool right)
    {
        ReplaceJoystick area = Add<ReplaceJoystick>(name, parent);
        // The right flag anchors the area on the right and, below, picks the joystick that gets
        // key axes.
        area.AnchoredOnRight = right;
        // The joystick is a 200 × 200 RectTransform child named after the area, such as
        // MoveJoystick or AimJoystick, and the ETCJoystick is added on it.
        area.Joystick = Add<RectTransform>(name + "Joystick", area.transform);
        area.Joystick.sizeDelta = new Vector2(200, 200);
        ETCJoystick joystick = area.Joystick.gameObject.AddComponent<ETCJoystick>();
        // Only the aim joystick gets axis keys set here; the move joystick keeps the axes
        // ETCJoystick makes for itself.
        if (right)
        {
            // The keys I, J, K and L aim, as the aim joystick's key simulation.
            joystick.axisX = new ETCAxis { positivekey = KeyCode.L, negativekey = KeyCode.J };
            joystick.axisY = new ETCAxis { positivekey = KeyCode.I, negativekey = KeyCode.K };
        }
        return area;
    }

    /// <summary>An arena's ground and walls.</summary>
    public static void Environment(string name)
    {
        // Everything goes under one root named after the arena plus "_Env", so "Arena01" gives
        // "Arena01_Env".
        Transform env = Go(name + "_Env").transform;
        // The ground is 700 units square and 10 thick, centred at y -5, so its top lies at y 0 and
        // its edges at ±350.
        Wall("Ground", env, new Vector3(0, -5, 0), new Vector3(700, 10, 700), "Default");
        // Each outer wall is 40 tall with its base at y 0, and 20 thick centred at ±330, so it
        // spans 320 to 340 inside the ground's edge. Only these four walls are on the OuterWalls
        // layer.
        Wall("NorthWall", env, new Vector3(0, 20, 330), new Vector3(700, 40, 20), "OuterWalls");
        Wall("SouthWall", env, new Vector3(0, 20, -330), new Vector3(700, 40, 20), "OuterWalls");
        Wall("EastWall", env, new Vector3(330, 20, 0), new Vector3(20, 40, 700), "OuterWalls");
        Wall("WestWall", env, new Vector3(-330, 20, 0), new Vector3(20, 40, 700), "OuterWalls");
        // The centre block is 60 × 40 × 60 on the Default layer, spanning ±30 on x and z.
        Wall("Block", env, new Vector3(0, 20, 0), new Vector3(60, 40, 60), "Default");
    }

    static void Wall(string name, Transform parent, Vector3 position, Vector3 size, string layer)
    {
        GameObject wall = Go(name, parent);
        // The layer is looked up by name, so the project's layer list must contain each name used.
        wall.layer = LayerMask.NameToLayer(layer);
        wall.transform.localPosition = position;
        // Each wall is a bare BoxCollider, with no mesh or renderer, placed by localPosition under
        // the _Env root.
        wall.AddComponent<BoxCollider>().size = size;
    }

    /// <summary>An arena: the enemy spawners with their squads, the pickup spawners and lava.</summary>
    public static void Arena(string name)
    {
        // The arena root holds three parts: enemy spawners, pickup spawners and one lava puddle.
        Transform arena = Go(name).transform;
        Transform spawners = Go("Spawners", arena).transform;
        // Two enemy spawners, Spawner0 at x -220 and Spawner1 at x 220, both with the same delay
        // 10, cooldown 15 and minimum player distance 50.
        for (int i = 0; i < 2; i++)
        {
            IASpawner spawner = Add<IASpawner>("Spawner" + i, spawners);
            spawner.transform.position = new Vector3(i == 0 ? -220 : 220, 0, 0);
            spawner.Delay = 10;
            spawner.Cooldown = 15;
            spawner.MinPlayerDistance = 50;
            spawner.SpawnPositions = Go("Positions", spawner.transform).transform;
            // p = 0, 1, 2 gives local z -20, 0 and 20: three positions in a line along z through
            // the spawner.
            for (int p = 0; p < 3; p++) Go("Position" + p, spawner.SpawnPositions).transform.localPosition = new Vector3(0, 0, 20 * p - 20);
            // A child named Enemies is handed over as SpawnTransorm.
            spawner.SpawnTransorm = Go("Enemies", spawner.transform).transform;
            // Both spawners get the same two waves of three units each: Kamikazes is 3 kamikazes,
            // and Shooters is 2 shooters plus 1 kamikaze.
            spawner.Squads = new List<WaveDesc>
            {
                new WaveDesc { Name = "Kamikazes", Squad = new List<SquadInfo> { new SquadInfo { Prefab = Prefabs.Kamikaze, Count = 3 } } },
                new WaveDesc { Name = "Shooters", Squad = new List<SquadInfo> { new SquadInfo { Prefab = Prefabs.Shooter, Count = 2 }, new SquadInfo { Prefab = Prefabs.Kamikaze, Count = 1 } } },
            };
        }

        Transform pickups = Go("PickupSpawners", arena).transform;
        string[] objects = { "Life", "Shield", "DamageUp" };
        for (int i = 0; i < objects.Length; i++)
        {
            ObjectSpawner spawner = Add<ObjectSpawner>("PickupSpawner" + i, pickups);
            // For i = 0, 1, 2, x = 100·i - 100 gives -100, 0 and 100, all at z 120.
            spawner.transform.position = new Vector3(100 * i - 100, 0, 120);
            spawner.Delay = 5;
            spawner.Cooldown = 20;
            spawner.MinPlayerDistance = 30;
            // Each spawner loads one prefab by name from Resources: Life, Shield or DamageUp.
            // Resources.Load returns null when no such asset exists, and that null is stored in
            // the list.
            spawner.Objects = new List<GameObject> { Resources.Load<GameObject>(objects[i]) };
            // Index 0 is the one entry in the one-prefab Objects list.
            spawner.Indices = new List<int> { 0 };
        }

        GameObject lava = Go("Lava", arena);
        lava.transform.position = new Vector3(0, 0, -120);
        lava.AddComponent<BoxCollider>().size = new Vector3(40, 10, 40);
        // The lava collider is a trigger, 40 × 10 × 40 at z -120, so it covers x -20 to 20 and z
        // -140 to -100.
        lava.GetComponent<BoxCollider>().isTrigger = true;
        // The puddle has timer 0.5, damage 5, and HitPlayer on.
        LavaPuddle puddle = lava.AddComponent<LavaPuddle>();
        puddle.Timer = 0.5f;
        puddle.Damage = 5;
        puddle.HitPlayer = true;
    }
}
