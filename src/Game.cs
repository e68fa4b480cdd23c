/*
 * Runs one networked match from a scene singleton. Awake publishes the instance, blocks input and
 * warms the object pools, and OnEnable resets the player list and match counters. Once the
 * tutorial is done, the master client's Update adds bots every five seconds and advances a
 * master-only clock. SpawnPlayerPVP picks a weapon, a team and a spawn point far from opponents,
 * instantiates the networked player and switches to Playing. Restart clears the arena roots and
 * runs that spawn again, while LeaveGame returns to the menus; the Players list filled by
 * AddPlayer is searched for targets.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Game : MonoBehaviour
{
    public enum GameState
    {
        Waiting,
        Playing,
        GameOver,
    }

    /// <summary>
    /// Assigned in Awake, so Get is null until a Game has awoken and points at the most recently
    /// awoken one.
    /// </summary>
    private static Game sInstance;
    public static Game Get => sInstance;
    /// <summary>
    /// Bot cap read by Update: in free-for-all the lobby is filled to this count, and in team mode
    /// each side is filled to half of it (6 / 2 = 3 with integer division).
    /// </summary>
    public static int MAX_IA = 6;
    
    public GameObject[] PoolObjects;
    public bool FireWithLag;
    public bool FireWithLagOnly;
    public int MaxMultiplier;
    public float MultiplierTimer;
    public List<string> PowerUps;
    public GameObject Gem;
    public List<GameObject> Medals;
    public int RevivePricePerSecond;
    public int BaseReloadPrice;
    public float AddReloadPrice;
    public Transform PlayersRoot;
    public Transform ProjectilesRoot;
    public Transform EnemiesRoot;
    public Transform PowerUpsRoot;
    public Transform WaveOnlyObjectsRoot;
    public Transform SceneObjectsRoot;
    public Texture2D CursorTexture;
    public GameObject BulletAnchorCollider;
    public GameObject AlienRay;
    public GameObject Snow;

    public Vector2 HotSpot;
    public List<PlayerController> Players { get; private set; }
    public PhotonView MyPhotonView { get; private set; }

    public ReplaceJoystick[] Joysticks;
    public PlayerController MyPlayer { get; set; }

    //state
    public GameState State { get; private set; }

    public Vector3 TouchedPos { get; set; }
    public bool Firing { get; set; }
    public bool Paused { get; set; }
    public bool InputBlocked { get; set; } 
    public bool MoveBlocked { get; set; }
    public bool DashBlocked { get; set; }
    public bool BlockFire { get; set; }
    public Transform PlayerListener { get; set; }
    public TouchInput MiniMapFire;
    public float Lag = 0.08f;
    public float ProjectileCorrectionTime = 0.5f;
    public float MinimumLoadingScreenDuration = 3.0f;
    public float MoveSpeed = 70;

    public bool ClickFire { get; set; }
    public bool JoysticksMoved { get; set; }

    private bool mRestarting;
    private double mStartTime;
    /// <summary>
    /// Counts seconds only while this client is master inside a room and drops to 0 otherwise, so a
    /// client that becomes master starts again from zero.
    /// </summary>
    public float MasterClientTime;
    /// <summary>
    /// Time of the last bot spawn, or of OnEnable; Update compares it against
    /// Time.timeSinceLevelLoad to space spawns at least five seconds apart.
    /// </summary>
    private float mLastSpawn;

    /// <summary>
    /// Horizontal plane at Projectile.TargetHeight used for cursor aiming; sMousePlaneOnGround is
    /// the same plane at height 0.
    /// </summary>
    private static Plane sMousePlane = new Plane(Vector3.up, new Vector3(0, Projectile.TargetHeight, 0));
    private static Plane sMousePlaneOnGround = new Plane(Vector3.up, new Vector3(0, 0, 0));

    //Pc input
    private bool mIsTouchPressed;

    void Awake()
    {
        sInstance = this;
        // Input stays blocked from startup until BlockInput(false) or the tutorial's end clears
        // it.
        InputBlocked = true;
        FillPools();
    }

    /// <summary>
    /// Pre-creates pooled instances by requesting objects and then releasing them: 5 of each
    /// weapon, 5 of each entry in PoolObjects, and 5 × (AdditionalProjectiles + 1) × (BurstCount +
    /// 1) projectiles per weapon. For example, 2 additional projectiles with BurstCount 1 gives 5 ×
    /// 3 × 2 = 30.
    /// </summary>
    private void FillPools()
    {
        var objectsToActivate = new List<GameObject>();
        for (int i = 0; i < WeaponsManager.Get.Weapons.Count; i++)
        {
            var weapon = WeaponsManager.Get.Weapons[i].GetComponent<Weapon>();
            for (int j = 0; j < 5; j++)
            {
                objectsToActivate.Add(PoolManager.Get.GetObject(weapon.gameObject));
            }
            for (int j = 0; j < 5 * (weapon.Config.AdditionalProjectiles + 1) * (weapon.Config.BurstCount + 1); j++)
            {
                objectsToActivate.Add(PoolManager.Get.GetObject(weapon.Projectile));
            }
        }

        for (int i = 0; i < PoolObjects.Length; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                objectsToActivate.Add(PoolManager.Get.GetObject(PoolObjects[i]));
            }
        }

        // Every object is held until all requests are made and only then released, which leaves
        // the whole batch in the pool for later use.
        for (var i = 0; i < objectsToActivate.Count; i++)
        {
            PoolManager.Get.Release(objectsToActivate[i]);
        }
    }

    void OnEnable()
    {
        // Replaces the list on every enable, so players registered before a re-enable are dropped
        // and must call AddPlayer again.
        Players = new List<PlayerController>();
        MyPhotonView = GetComponent<PhotonView>();
        GameData.Get.ResetValue();
        // Starts the spawn spacing from now, so the first bot arrives no sooner than five seconds
        // after enabling.
        mLastSpawn = Time.timeSinceLevelLoad;
    }

    private void Update()
    {
        // During the tutorial no bots are spawned and MasterClientTime is frozen rather than
        // reset.
        if (!PlayerData.Get.MyCookieData.TutorialCompleted)
            return;

        if (PhotonNetwork.inRoom && PhotonNetwork.isMasterClient)
        {
            if (Time.timeSinceLevelLoad - mLastSpawn > 5)
            {
                if (MenuManager.Get.TeamMode)
                {
                    // Spawns while the smaller side has fewer than MAX_IA / 2 members. For
                    // example, teams of 3 and 2 give a minimum of 2 < 3, so a bot is added.
                    // mLastSpawn only moves when a bot spawns, so a freed seat is filled on the
                    // next frame once five seconds have passed.
                    if (GetMinTeamCount() < MAX_IA / 2)
                    {
                        SpawnIA();
                        mLastSpawn = Time.timeSinceLevelLoad;

                    }
                }
                else if (LobbyRoom.Get.Players.Count < MAX_IA)
                {
                    SpawnIA();
                    mLastSpawn = Time.timeSinceLevelLoad;
                }
            }

            MasterClientTime += Time.deltaTime;
        }
        else
        {
            MasterClientTime = 0;
        }
    }

    public void Pause()
    {
        // Toggles rather than sets, so each call flips the pause state.
        Paused = !Paused;
    }

    public void OnTouchStart()
    {
        mIsTouchPressed = true;
    }

    public void OnTouchUp()
    {
        mIsTouchPressed = false;
        // A release counts as a click-to-fire only when the joysticks did not move during the
        // touch; a drag does not fire.
        ClickFire = !JoysticksMoved;
    }

    //Pc
    public bool IsTouchPressed()
    {
        return mIsTouchPressed;
    }

    public void Dash()
    {
        // Requires MyPlayer to be set; it is assigned outside this class.
        MyPlayer.Dash();
    }

    /// <summary>
    /// Coroutine that waits two half-second steps for the audio, music and camera transitions, then
    /// spawns the local player and finishes by setting State to Playing.
    /// </summary>
    public IEnumerator SpawnPlayerPVP()
    {
        yield return new WaitForSeconds(0.5f);
        if (PadInputUnity.Get.ValidPadIsConnected)
            PadInputUnity.Get.SetStateCursorInvisible();
        MenuManager.Get.DefaultSnapshot.TransitionTo(1.0f);
        Sound.Get.ChangePlaylist("music_3-4-5");

        yield return new WaitForSeconds(0.5f);

        FollowPlayer.Get.SwitchToGame(true);

        int weapon = PlayerData.Get.MyUserData.PrimaryWeapon;

        // A trial weapon overrides the primary for one spawn only and is cleared, so the next
        // spawn uses the primary again.
        if (PlayerData.Get.MyUserData.TryWeapon > 0)
        {
            weapon = PlayerData.Get.MyUserData.TryWeapon;
            PlayerData.Get.MyUserData.TryWeapon = 0;
        }
        
        // A team chosen earlier is kept across respawns. GetTeam returns 0 outside team mode, so
        // in solo the team stays 0 and is recomputed on each spawn.
        if (Matchmaking.Get.Team == 0)
            Matchmaking.Get.Team = GetTeam();
        PlayerData.Get.MyPlayer.Team = Matchmaking.Get.Team;

        var spawnPos = GetPlayerSpawnPos(Matchmaking.Get.Team);

        if (!PlayerData.Get.MyCookieData.TutorialCompleted && SpawnManager.Get.GameTutorial != null)
        {
            spawnPos = SpawnManager.Get.GameTutorial.SpawnTransform.position;
            SpawnManager.Get.GameTutorial.enabled = true;

        }
        // The listener object is created once and reused. After LeaveGame destroys it, Unity's
        // destroyed-object equality makes this null check true, so a new one is built.
        if (PlayerListener == null)
        {
            var listenerObject = new GameObject("AudioListener");
            listenerObject.AddComponent<AudioListener>();
            PlayerListener = listenerObject.transform;
        }
        PlayerListener.rotation = FollowPlayer.Get.transform.rotation;
        PlayerListener.position = spawnPos;

        var weaponLevel = WeaponsManager.Get.GetWeaponLevel(weapon);
        // Photon hands this array to the spawned player as its instantiation data, so the element
        // order must match what the player side reads. The flag URL is empty when ShowFlag is off.
        PhotonNetwork.Instantiate("_Player", spawnPos, Quaternion.identity, 0,
       new object[]
       {
         PlayerData.Get.MyPlayer.MyPhotonView.viewID, weapon, weaponLevel, PlayerData.Get.MyUserData.Skin, false, PlayerData.Get.StatsData.Level.GetValue(), PlayerData.Get.MyUserData.ShowFlag ? PlayerData.Get.MyUserData.FlagUrl : string.Empty, PlayerData.Get.NickName, Matchmaking.Get.Team
       });

        AnalyticsEvents.Get.LogMatchStartedEvent(weapon, weaponLevel);

        MenuManager.Get.ActivateCameras(false);
        MenuManager.Get.EnableWaitingPanel(false);
        UIGameCamera.Get.gameObject.SetActive(true);
        State = GameState.Playing;
    }

    /// <summary>
    /// Starts the match again on every client: what the arena holds is cleared, the game's
    /// counters start from zero and the local player spawns again.
    /// </summary>
    [PunRPC]
    private void Restart()
    {
        // Ignores a second Restart RPC that arrives while a respawn is still running; Respawn
        // clears the flag only after SpawnPlayerPVP has completed.
        if (mRestarting)
            return;

        mRestarting = true;
        ClearAll();
        GameData.Get.ResetValue();
        if (MyPlayer != null)
            PhotonNetwork.Destroy(MyPlayer.gameObject);
        StartCoroutine(Respawn());
    }

    private IEnumerator Respawn()
    {
        yield return StartCoroutine(SpawnPlayerPVP());
        mRestarting = false;
    }

    public void SpawnIA()
    {
        var iaId = UnityEngine.Random.Range(1000, 10000);
        var iaName = PlayerData.Get.GetRandomName();
        int trophies = 1;


        // Bot trophies scale with the matchmaking bracket. Random.Range on ints excludes the
        // maximum, so bracket 0 gives 1–2, bracket 1 gives 3–6 and higher brackets give 7–20.
        if (Matchmaking.Get.CurrentMMR == 0)
        {
            trophies = UnityEngine.Random.Range(1, 3);
        }
        else if (Matchmaking.Get.CurrentMMR == 1)
        {
            trophies = UnityEngine.Random.Range(3, 7);
        }
        else
        {
            trophies = UnityEngine.Random.Range(7, 21);
        }

        // Created as a Photon scene object from the master-client branch of Update; the
        // instantiation array is positional and read by LobbyPlayer.
        var go = PhotonNetwork.InstantiateSceneObject("LobbyPlayer", Vector3.zero, Quaternion.identity, 0, new object[] { string.Empty, "0L", iaName, 
            trophies,true, true , string.Empty, string.Empty});
        var p = go.GetComponent<LobbyPlayer>();
        p.SpawnIA();
    }

    public void LeaveGame()
    {
        MenuManager.Get.UI3DCamera.GetComponent<AudioListener>().enabled = false;
        State = GameState.Waiting;

        if (MyPlayer != null)
            PhotonNetwork.Destroy(MyPlayer.gameObject);

        MenuManager.Get.MenuBars.enabled = false;

        if (PlayerListener != null)
        {
            Destroy(PlayerListener.gameObject);
        }
        MenuManager.Get.ActivateCameras(true);

        // Results open only after the tutorial is completed; the tutorial's own exit calls this
        // before it sets that flag, so it skips results.
        if (PlayerData.Get.MyCookieData.TutorialCompleted)
            MenuManager.Get.GoToResults();
            

        UIGameCamera.Get.gameObject.SetActive(false);
    }

    /// <summary>
    /// Compares squared distances, which keeps the same order as true distances without a square
    /// root. Null or non-alive entries are skipped, and null is returned when none are alive.
    /// </summary>
    public PlayerController GetClosestPlayer(Vector3 pos)
    {
        PlayerController closest = null;
        var minDist = float.MaxValue;
        for (int i = 0; i < Players.Count; i++)
        {
            var player = Players[i];
            if (player == null)
                continue;

            var dist = (player.transform.position - pos).sqrMagnitude;
            if (player.State == PlayerController.PlayerState.Alive && dist < minDist)
            {
                minDist = dist;
                closest = player;
            }
        }

        return closest;
    }

    public PlayerController GetRandomPlayer()
    {

        // Sized for every player so alive ones can be packed at the front; numberOfPlayers marks
        // how many are valid.
        PlayerController[] alivePlayers = new PlayerController[Players.Count];

        int numberOfPlayers = 0;
        for (int i = 0; i < Players.Count; i++)
        {
            var current = Players[i];
            if (current == null)
                continue;

            if (current.State == PlayerController.PlayerState.Alive)
            {
                alivePlayers[numberOfPlayers] = current;
                numberOfPlayers++;
            }
        }

        if (numberOfPlayers == 0)
            return null;

        // The int overload of Random.Range excludes its maximum, so each alive player is equally
        // likely to be chosen.
        return alivePlayers[UnityEngine.Random.Range(0, numberOfPlayers)];
    }

    public void AddPlayer(PlayerController player)
    {
        Players.Add(player);
        // The camera follows only the local human player; bots owned by this client are excluded.
        if (player.MyPhotonView.isMine && !player.IsIA)
        {
            FollowPlayer.Get.Target = player.transform;
        }
    }

    public void RemovePlayer(PlayerController player)
    {
        Players.Remove(player);
    }

    public static Vector3 GetPosUnderMouse()
    {
        return GetWorldPositionOnPlane(Input.mousePosition);
    }

    public static Vector3 GetPosUnderMouseOnGround()
    {
        return GetWorldPositionOnGround(Input.mousePosition);
    }

    public static Vector3 GetWorldPositionOnPlane(Vector3 screenPosition)
    {
        var ray = Camera.main.ScreenPointToRay(screenPosition);
        float distance;
        // Intersects the camera ray with the plane and returns the point at the reported distance
        // along the ray.
        sMousePlane.Raycast(ray, out distance);
        return ray.GetPoint(distance);
    }

    public static Vector3 GetWorldPositionOnGround(Vector3 screenPosition)
    {
        var ray = Camera.main.ScreenPointToRay(screenPosition);
        float distance;
        sMousePlaneOnGround.Raycast(ray, out distance);
        return ray.GetPoint(distance);
    }

    /// <summary>
    /// Every client runs this during the Restart RPC. The network clears below destroy only objects
    /// this client owns, so together all clients empty the shared roots.
    /// </summary>
    public void ClearAll()
    {
        ClearPowerUps();
        ClearEnemies();
        ClearProjectiles();
        ClearWaveOnlyObjects();
        ClearSceneObjects();
    }

    public void ClearWaveOnlyObjects()
    {
        for (int i = 0; i < WaveOnlyObjectsRoot.childCount; i++)
        {
            var view = WaveOnlyObjectsRoot.GetChild(i).GetComponent<PhotonView>();
            if (view && view.isMine)
            {
                PhotonNetwork.Destroy(view.gameObject);
            }
        }
    }


    public void ClearPowerUps()
    {
        for (int i = 0; i < PowerUpsRoot.childCount; i++)
        {
            var view = PowerUpsRoot.GetChild(i).GetComponent<PhotonView>();
            if (view && view.isMine)
            {
                PhotonNetwork.Destroy(view.gameObject);
            }
        }
    }

    public void ClearEnemies()
    {
        for (int i = 0; i < EnemiesRoot.childCount; i++)
        {
            var enemy = EnemiesRoot.GetChild(i).GetComponent<PhotonView>();
            if (enemy && enemy.isMine)
            {
                PhotonNetwork.Destroy(enemy.gameObject);
            }
        }
    }

    public void ClearSceneObjects()
    {
        for (int i = 0; i < SceneObjectsRoot.childCount; i++)
        {
            var view = SceneObjectsRoot.GetChild(i).GetComponent<PhotonView>();
            if (view && view.isMine)
            {
                PhotonNetwork.Destroy(view.gameObject);
            }
        }
    }

    public void ClearProjectiles()
    {
        for (int i = 0; i < ProjectilesRoot.childCount; i++)
        {
            // Projectiles are removed with a local Destroy instead of a network destroy.
            // Object.Destroy is deferred to the end of the frame, so childCount stays stable and
            // the index loop reaches every child.
            Destroy(ProjectilesRoot.GetChild(i).gameObject);
        }
    }

    public void BlockInput(bool block = true)
    {
        InputBlocked = block;
        if (block)
        {
            // Blocking stops every registered player, including remote ones, while unblocking
            // leaves them as they are.
            for (int i = 0; i < Players.Count; i++)
            {
                Players[i].Stop();
            }
        }
    }

    public void ShowSnow(bool show)
    {
        Snow.SetActive(show);
    }

    public Vector3 GetPlayerSpawnPos(int team)
    {
        // Falls back to a random spawn child, which is kept when there are no opponents or no
        // candidate passes the filters below.
        Vector3 bestPosition =
            SpawnManager.Get.PlayerSpawnPositions.GetChild(Random.Range(0, SpawnManager.Get.PlayerSpawnPositions.childCount)).position;

        if (Players.Count > 0)
        {
            List<Transform> otherPlayersTransforms = new List<Transform>();
            for (int i = 0; i < Players.Count; i++)
            {
                // Opponents are players whose team differs from the lobby's local player.
                if (Players[i].Team != LobbyRoom.Get.MyPlayer.Team)
                    otherPlayersTransforms.Add(Players[i].transform);
            }
            var activePlayerTransforms = otherPlayersTransforms.ToArray();

            if (activePlayerTransforms.Length > 0)
            {
                var maxDist = 0f;
                for (int i = 0; i < SpawnManager.Get.PlayerSpawnPositions.childCount; i++)
                {
                    var pos = SpawnManager.Get.PlayerSpawnPositions.GetChild(i).localPosition;

                    // Splits the spawn points along the x = z diagonal: team 1 keeps points with x
                    // ≤ z, any other positive team keeps points with z < x, and team 0 keeps all
                    // points. For example, (5, 0, 2) has x > z, so team 1 skips it.
                    if (team > 0 && ((team == 1 && pos.x > pos.z) || (team != 1 && pos.z >= pos.x)))
                        continue;

                    // After sorting by distance to the candidate, element 0 is taken as the
                    // nearest opponent, and the candidate whose nearest opponent is farthest away
                    // wins.
                    Character.SortByDistance(pos, activePlayerTransforms);
                    var posDist = (activePlayerTransforms[0].position - pos).sqrMagnitude;
                    if (posDist > maxDist)
                    {
                        maxDist = posDist;
                        bestPosition = pos;
                    }
                }
            }
        }

        return bestPosition;
    }

    public int GetMinTeamCount()
    {
        int orangeTeam = 0;
        int blueTeam = 0;
        for (int i = 0; i < LobbyRoom.Get.Players.Count; i++)
        {
            // Team 1 is counted as orange and every other value, including 0, as blue.
            if (LobbyRoom.Get.Players[i].Team == 1)
                orangeTeam++;
            else
                blueTeam++;
        }

        return Mathf.Min(orangeTeam, blueTeam);
    }

     public int GetTeam()
     {
         //if not team mode, 0 == solo

         if (!MenuManager.Get.TeamMode)
             return 0;

        int orangeTeam = 0;
        int blueTeam = 0;
        for (int i = 0; i < LobbyRoom.Get.Players.Count; i++)
        {
            if (LobbyRoom.Get.Players[i].Team == 1)
                orangeTeam++;
            else
                blueTeam++;
        }

        // Joins the smaller side and sends ties to team 2. For example, 2 vs 2 gives 2, and 1
        // orange vs 3 blue gives 1.
        return orangeTeam >= blueTeam ? 2 : 1;
    }
}
