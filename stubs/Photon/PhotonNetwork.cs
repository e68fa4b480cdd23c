// Stand-in for Photon PUN classic (a game's server), for one local client and only the calls the
// game makes: connecting answers OnConnectedToMaster, then OnJoinedLobby with autoJoinLobby; a random
// join finds no room; CreateRoom makes this client the master and answers OnJoinedRoom; Instantiate
// clones the prefab registered under that name with a PhotonView; an RPC calls the [PunRPC] methods
// of the view's object when its targets include this client. Online answers come a frame later;
// offlineMode answers at once, as in PUN. Not the maker's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    /// <summary>A dictionary whose indexer gives null for a missing key, enumerated as DictionaryEntry.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object v; return TryGetValue(key, out v) ? v : null; }
            set { base[key] = value; }
        }
        public new IEnumerator<DictionaryEntry> GetEnumerator()
        {
            foreach (KeyValuePair<object, object> p in (Dictionary<object, object>)this) yield return new DictionaryEntry(p.Key, p.Value);
        }
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour { }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public enum PhotonTargets { All, Others, MasterClient, OthersBuffered, AllViaServer, AllBufferedViaServer }
public enum PhotonLogLevel { ErrorsOnly }
public enum DisconnectCause { DisconnectByClientTimeout }
public enum CloudRegionCode { eu = 0, us = 1, asia = 2, jp = 3, au = 5, usw = 6, sa = 7, cae = 8, kr = 9, @in = 10, none = 4 }

public class PhotonPlayer
{
    public PhotonPlayer(bool isLocal, int id) { IsLocal = isLocal; ID = id; }
    public int ID { get; internal set; }
    public bool IsLocal { get; }
}

public struct PhotonMessageInfo
{
    public PhotonPlayer sender;
    public int timeInt;
    public PhotonView photonView;
}

public class TypedLobby { }

public class RoomOptions
{
    public bool IsOpen = true;
    public bool IsVisible = true;
    public byte MaxPlayers;
    public ExitGames.Client.Photon.Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby;
}

public class RoomInfo
{
    public string Name { get; internal set; }
    public byte MaxPlayers { get; set; }
    public bool IsOpen { get; set; } = true;
    public bool IsVisible { get; set; } = true;
    public int PlayerCount { get { return PhotonNetwork.playerList.Length; } }
    public ExitGames.Client.Photon.Hashtable CustomProperties { get; } = new ExitGames.Client.Photon.Hashtable();
}

public class Room : RoomInfo
{
    public void SetCustomProperties(ExitGames.Client.Photon.Hashtable properties)
    {
        foreach (DictionaryEntry p in properties) CustomProperties[p.Key] = p.Value;
        PhotonNetwork.Answer("OnPhotonCustomRoomPropertiesChanged", properties);
    }
}

public class NetworkingPeer
{
    public CloudRegionCode CloudRegion { get; internal set; } = CloudRegionCode.none;
    /// <summary>
    /// Stays at 50 unless code sets it, whereas PUN measures the round trip on the live connection.
    /// </summary>
    public int RoundTripTime { get; set; } = 50;
}

public class PhotonHandler : UnityEngine.MonoBehaviour
{
    /// <summary>Kept in the player's preferences, as PUN keeps it: eu until a region is chosen.</summary>
    public static CloudRegionCode BestRegionCodeInPreferences
    {
        get { return (CloudRegionCode)PlayerPrefs.GetInt("PUNCloudBestRegion", (int)CloudRegionCode.eu); }
        set { PlayerPrefs.SetInt("PUNCloudBestRegion", (int)value); }
    }
}

public static class PhotonNetwork
{
    static bool sOffline;
    static int sLastViewId;
    static readonly List<PhotonView> sViews = new List<PhotonView>();

    public static PhotonLogLevel logLevel;
    public static bool autoJoinLobby = true;
    public static bool UseRpcMonoBehaviourCache;
    /// <summary>When set, the callbacks go to these objects only; otherwise to every active behaviour.</summary>
    public static HashSet<GameObject> SendMonoMessageTargets;
    public static string gameVersion { get; private set; }

    public static NetworkingPeer networkingPeer { get; private set; } = new NetworkingPeer();
    public static bool connected { get; private set; }
    public static bool insideLobby { get; private set; }
    public static Room room { get; private set; }
    public static bool inRoom { get { return room != null; } }
    public static PhotonPlayer player { get; private set; } = new PhotonPlayer(true, -1);
    public static bool isMasterClient { get { return inRoom; } }
    public static PhotonPlayer[] playerList { get { return inRoom ? new[] { player } : new PhotonPlayer[0]; } }
    /// <summary>
    /// This is the local clock since startup, whereas PUN gives the server's synchronized time,
    /// which is the same on every client in the room.
    /// </summary>
    public static double time { get { return Time.realtimeSinceStartup; } }
    public static int ServerTimestamp { get { return (int)(time * 1000); } }

    /// <summary>Back to a fresh client, for a test that starts afresh.</summary>
    public static void Reset()
    {
        sOffline = false; connected = false; insideLobby = false; room = null; SendMonoMessageTargets = null;
        autoJoinLobby = true; player = new PhotonPlayer(true, -1); networkingPeer = new NetworkingPeer();
        sViews.Clear(); sLastViewId = 0;
    }

    public static bool offlineMode
    {
        get { return sOffline; }
        set
        {
            if (value == sOffline) return;
            sOffline = value;
            if (value)
            {
                connected = true;
                Answer("OnConnectedToMaster");
            }
            else
            {
                LeaveRoomNow();
                connected = false;
            }
        }
    }

    public static bool ConnectUsingSettings(string version) { return Connect(version, PhotonHandler.BestRegionCodeInPreferences); }
    public static bool ConnectToRegion(CloudRegionCode region, string version) { return Connect(version, region); }
    public static bool Reconnect() { return Connect(gameVersion, networkingPeer.CloudRegion); }

    static bool Connect(string version, CloudRegionCode region)
    {
        if (sOffline || connected) return false;
        gameVersion = version;
        networkingPeer.CloudRegion = region == CloudRegionCode.none ? CloudRegionCode.eu : region;
        // This turns true at once, before any callback arrives; in PUN, connected stays false
        // while the connection is still being made.
        connected = true;
        ToMaster();
        return true;
    }

    /// <summary>Back on the master server; a disconnect before the answer comes cancels it.</summary>
    static void ToMaster()
    {
        insideLobby = autoJoinLobby;
        string callback = autoJoinLobby ? "OnJoinedLobby" : "OnConnectedToMaster";
        if (sOffline) Deliver(callback, new object[0]);
        else Engine.NextFrame(() => { if (connected && !inRoom) Deliver(callback, new object[0]); });
    }

    public static void Disconnect()
    {
        if (sOffline) { offlineMode = false; return; }
        if (!connected) return;
        LeaveRoomNow();
        connected = false;
        insideLobby = false;
        Answer("OnDisconnectedFromPhoton");
    }

    /// <summary>This client is alone, so no room is found.</summary>
    public static bool JoinRandomRoom(ExitGames.Client.Photon.Hashtable expectedProperties, byte expectedMaxPlayers)
    {
        if (!connected || inRoom) return false;
        Answer("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" });
        return true;
    }

    public static bool JoinRoom(string roomName)
    {
        if (!connected || inRoom) return false;
        // Every room name fails here, since no other client can have made a room; PUN joins the
        // existing room of that name.
        Answer("OnPhotonJoinRoomFailed", new object[] { (short)32758, "Game does not exist" });
        return true;
    }

    public static bool CreateRoom(string roomName, RoomOptions options, TypedLobby lobby)
    {
        if (!connected || inRoom) return false;
        options = options ?? new RoomOptions();
        room = new Room { Name = roomName ?? Guid.NewGuid().ToString(), MaxPlayers = options.MaxPlayers, IsOpen = options.IsOpen, IsVisible = options.IsVisible };
        if (options.CustomRoomProperties != null)
            foreach (DictionaryEntry p in options.CustomRoomProperties) room.CustomProperties[p.Key] = p.Value;
        player.ID = 1;
        insideLobby = false;
        Answer("OnCreatedRoom");
        Answer("OnJoinedRoom");
        return true;
    }

    public static bool LeaveRoom()
    {
        if (!inRoom) return false;
        LeaveRoomNow();
        Answer("OnLeftRoom");
        if (!sOffline) ToMaster();
        return true;
    }

    /// <summary>Leaving destroys the objects that this client instantiated in the room.</summary>
    static void LeaveRoomNow()
    {
        if (!inRoom) return;
        foreach (PhotonView v in sViews.ToList()) if (v) UnityEngine.Object.Destroy(v.gameObject);
        sViews.Clear();
        room = null;
        player.ID = -1;
    }

    /// <summary>
    /// The group argument is ignored here; in PUN it places the object's updates in that interest
    /// group.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data = null)
    {
        return Spawn(prefabName, position, rotation, data, player);
    }

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        if (!isMasterClient) { Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient in this room."); return null; }
        return Spawn(prefabName, position, rotation, data, null);
    }

    static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, object[] data, PhotonPlayer owner)
    {
        if (!inRoom) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room."); return null; }
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder."); return null; }
        PhotonView[] views = prefab.GetComponentsInChildren<PhotonView>(true);
        if (views.Length == 0) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". It has no PhotonView."); return null; }
        foreach (PhotonView v in views)
        {
            v.viewID = (owner == null ? 0 : owner.ID * 1000) + ++sLastViewId;
            v.ownerId = owner == null ? 0 : owner.ID;
            v.instantiationData = data;
        }
        GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation);
        foreach (PhotonView v in views) { v.viewID = 0; v.instantiationData = null; }
        PhotonView[] made = go.GetComponentsInChildren<PhotonView>(true);
        sViews.AddRange(made);
        var info = new PhotonMessageInfo { sender = owner, timeInt = ServerTimestamp, photonView = made[0] };
        foreach (var b in go.GetComponents<UnityEngine.MonoBehaviour>()) Call(b, "OnPhotonInstantiate", new object[] { info });
        return go;
    }

    /// <summary>This client is the only one, so it stays the master.</summary>
    public static bool SetMasterClient(PhotonPlayer masterClientPlayer) { return inRoom && masterClientPlayer == player; }

    /// <summary>
    /// Any object given is destroyed, with no check for a PhotonView or for ownership. PUN instead
    /// logs an error and keeps the object when it has no PhotonView, or when this client is neither
    /// its owner nor the master client.
    /// </summary>
    public static void Destroy(GameObject target) { if (target) { sViews.RemoveAll(v => !v || v.gameObject == target); UnityEngine.Object.Destroy(target); } }

    // ---------------------------------------------------------------- callbacks and RPCs

    /// <summary>Sends a callback to the targets: at once in offline mode, otherwise a frame later.</summary>
    internal static void Answer(string callback, params object[] args)
    {
        if (sOffline) Deliver(callback, args);
        else Engine.NextFrame(() => Deliver(callback, args));
    }

    static void Deliver(string callback, object[] args)
    {
        IEnumerable<UnityEngine.MonoBehaviour> targets = SendMonoMessageTargets != null
            ? SendMonoMessageTargets.Where(g => g).SelectMany(g => g.GetComponents<UnityEngine.MonoBehaviour>())
            : UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>();
        foreach (var b in targets.ToList()) if (b && b.isActiveAndEnabled) Call(b, callback, args);
    }

    static bool Call(UnityEngine.MonoBehaviour target, string method, object[] args, bool rpc = false)
    {
        for (Type t = target.GetType(); t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
            foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (m.Name != method || (rpc && !m.IsDefined(typeof(PunRPC), true))) continue;
                object[] pass = Fit(m.GetParameters(), args, rpc);
                if (pass == null) continue;
                try { m.Invoke(target, pass); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                return true;
            }
        return false;
    }

    /// <summary>The arguments, if the method takes them; a callback may also take none.</summary>
    static object[] Fit(ParameterInfo[] ps, object[] args, bool rpc)
    {
        if (!rpc && ps.Length == 0) return new object[0];
        if (ps.Length != args.Length) return null;
        for (int i = 0; i < ps.Length; i++)
            if (args[i] == null ? ps[i].ParameterType.IsValueType : !ps[i].ParameterType.IsInstanceOfType(args[i])) return null;
        return args;
    }

    internal static void RPC(PhotonView view, string method, bool toMe, bool viaServer, object[] args)
    {
        if (!toMe) return;
        var info = new PhotonMessageInfo { sender = player, timeInt = ServerTimestamp, photonView = view };
        object[] withInfo = args.Concat(new object[] { info }).ToArray();
        Action run = () =>
        {
            if (!view) return;
            bool found = false;
            foreach (var b in view.GetComponents<UnityEngine.MonoBehaviour>())
                found |= Call(b, method, withInfo, true) || Call(b, method, args, true);
            if (!found) Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + method + "\" marked with the [PunRPC] attribute that takes these arguments.");
        };
        if (viaServer) Engine.NextFrame(run); else run();
    }
}

public class PhotonView : Photon.MonoBehaviour
{
    public int viewID;
    public int ownerId;
    public object[] instantiationData;

    public PhotonPlayer owner { get { return ownerId != 0 && PhotonNetwork.player.ID == ownerId ? PhotonNetwork.player : null; } }
    public bool isSceneView { get { return ownerId == 0; } }
    /// <summary>Owned by this client, or a scene object while this client is the master.</summary>
    public bool isMine { get { return isSceneView ? PhotonNetwork.isMasterClient : ownerId == PhotonNetwork.player.ID; } }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        bool toMe = target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered
            && (target != PhotonTargets.MasterClient || PhotonNetwork.isMasterClient);
        bool viaServer = target == PhotonTargets.AllViaServer || target == PhotonTargets.AllBufferedViaServer;
        PhotonNetwork.RPC(this, methodName, toMe, viaServer, parameters ?? new object[0]);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        PhotonNetwork.RPC(this, methodName, targetPlayer != null && targetPlayer.IsLocal, false, parameters ?? new object[0]);
    }
}
