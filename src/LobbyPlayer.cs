using UnityEngine;

/// <summary>
/// A player of the match room, human or bot, made with PhotonNetwork.Instantiate. It joins
/// LobbyRoom, keeps the player's match stats, and scores the kills of its PlayerController.
/// </summary>
public class LobbyPlayer : Photon.MonoBehaviour
{
    public delegate void scoreEventHandler(int score, int killStreak);
    public event scoreEventHandler PlayerKilled;

    public PhotonView MyPhotonView { get; private set; }
    public PlayerStats Stats { get; private set; }
    public PlayerController Player { get; set; }

    public string UserId { get; private set; }
    public string FacebookId { get; private set; }
    public string Name { get; private set; }
    public int Level { get; private set; }
    public bool IsGuest { get; private set; }
    public bool IsIA { get; private set; }
    public string ImageURL { get; private set; }
    public double JoinedTime { get; private set; }
    public int Team { get; set; }
    public bool IsLeader { get; set; }
    public int Ping { get; private set; }
    public bool HasFocus { get; set; }

    string mNickname;
    int mKillStreak;

    /// <summary>
    /// The name shown in the match; a player without a nickname shows its name.
    /// </summary>
    public string Nickname
    {
        get { return string.IsNullOrEmpty(mNickname) ? Name : mNickname; }
    }

    private void Awake()
    {
        MyPhotonView = GetComponent<PhotonView>();

        // [user id, Facebook id, name, level, guest, bot, nickname, picture], as
        // Matchmaking.CreateLobbyPlayer and Game.SpawnIA send it.
        object[] data = MyPhotonView.instantiationData;
        UserId = (string)data[0];
        FacebookId = (string)data[1];
        Name = (string)data[2];
        Level = (int)data[3];
        IsGuest = (bool)data[4];
        IsIA = (bool)data[5];
        mNickname = (string)data[6];
        ImageURL = (string)data[7];

        Stats = new PlayerStats { StartTime = Time.realtimeSinceStartup };
        JoinedTime = PhotonNetwork.time;
        HasFocus = true;
        Ping = PhotonNetwork.networkingPeer.RoundTripTime;

        if (MyPhotonView.isMine && !IsIA)
        {
            Team = Matchmaking.Get.Team;
            PlayerData.Get.MyPlayer = this;
        }

        LobbyRoom.Get.AddPlayer(this);
    }

    private void OnDestroy()
    {
        if (LobbyRoom.Get != null)
        {
            LobbyRoom.Get.RemovePlayer(this);
        }
        if (Player != null)
        {
            PhotonNetwork.Destroy(Player.gameObject);
        }
    }

    /// <summary>
    /// A bot joins the smaller team in team mode, then its player spawns with a random weapon and
    /// skin.
    /// </summary>
    public void SpawnIA()
    {
        if (Team == 0)
        {
            Team = Game.Get.GetTeam();
        }

        int weapon = Random.Range(0, WeaponsManager.Get.Weapons.Count);
        int skin = Random.Range(0, SkinsManager.Get.Skins.Count);
        Vector3 position = Game.Get.GetPlayerSpawnPos(Team);

        PhotonNetwork.InstantiateSceneObject("_Player", position, Quaternion.identity, 0,
            new object[] { MyPhotonView.viewID, weapon, 1, skin, true, Level, string.Empty, Nickname, Team });
    }

    /// <summary>
    /// A kill by this player's PlayerController: its score, and the streak of kills in this life.
    /// </summary>
    public void AddKill(int score)
    {
        Stats.Kills++;
        Stats.TotalKills++;
        Stats.Score += score;
        mKillStreak++;

        if (PlayerKilled != null)
        {
            PlayerKilled(score, mKillStreak);
        }

        LobbyRoom.Get.OrderPlayersByScore();
    }

    /// <summary>
    /// A new life starts a new kill streak.
    /// </summary>
    public void ResetKillStreak()
    {
        mKillStreak = 0;
    }

    [PunRPC]
    public void TellPingToOthers(int ping, bool hasFocus)
    {
        Ping = ping;
        HasFocus = hasFocus;
    }

    [PunRPC]
    public void SwitchMasterClient()
    {
        PhotonNetwork.SetMasterClient(PhotonNetwork.player);
    }
}
