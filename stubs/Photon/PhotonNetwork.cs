// Stand-in for Photon PUN and its game server: only the members that the game's scripts call.
// Offline mode works as in PUN. Online play talks to PhotonServer, a small server kept in this
// process; callbacks reach every live PunBehaviour at once, and this process is the only client,
// so an RPC runs here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ExitGames.Client.Photon
{
    /// <summary>As in Photon, a missing key reads as null.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object value; return TryGetValue(key, out value) ? value : null; }
            set { base[key] = value; }
        }
    }
}

namespace Photon
{
    public class PunBehaviour : UnityEngine.MonoBehaviour
    {
        public virtual void OnConnectedToMaster() { }
        public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
        public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnLeftLobby() { }
        public virtual void OnDisconnectedFromPhoton() { }
    }
}

public enum PhotonTargets { All }

public enum DisconnectCause { ExceptionOnConnect }

public enum CloudRegionCode { eu }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public class TypedLobby { }

public class PhotonPlayer
{
    public string NickName { get; set; }
    public Hashtable CustomProperties { get; } = new Hashtable();

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        foreach (var p in propertiesToSet)
            CustomProperties[p.Key] = p.Value;
    }
}

public class RoomOptions
{
    public Hashtable CustomRoomProperties { get; set; }
    public byte MaxPlayers { get; set; }
    public bool IsOpen { get; set; } = true;
}

public class Room
{
    public string Name { get; internal set; }
    public Hashtable CustomProperties { get; internal set; }
    public byte MaxPlayers { get; internal set; }
    public bool IsOpen { get; internal set; }
    /// <summary>Another player joining or leaving is the host changing this count.</summary>
    public int PlayerCount { get; set; }
}

/// <summary>The game server, in this process. The host may mark it unreachable.</summary>
public static class PhotonServer
{
    public static bool reachable = true;
    public static readonly List<Room> rooms = new List<Room>();
}

public class PhotonView : MonoBehaviour
{
    /// <summary>The player that instantiated it; null for a scene object, which the master client controls.</summary>
    public PhotonPlayer owner { get; internal set; }
    public bool isMine => owner == null ? PhotonNetwork.isMasterClient : owner == PhotonNetwork.player;

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        foreach (var script in GetComponents<MonoBehaviour>())
        {
            var method = script.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null && method.IsDefined(typeof(PunRPC)))
                method.Invoke(script, BindingFlags.DoNotWrapExceptions, null, parameters, null);
        }
    }
}

public static class PhotonNetwork
{
    static bool online, isMaster;

    public static PhotonPlayer player { get; } = new PhotonPlayer();
    public static Room room { get; private set; }
    public static bool offlineMode { get; set; }
    public static bool connected => offlineMode || online;
    public static bool isMasterClient => offlineMode || (room != null && isMaster);

    public static bool ConnectUsingSettings(string gameVersion) => Connect();

    public static bool ConnectToRegion(CloudRegionCode region, string gameVersion) => Connect();

    static bool Connect()
    {
        if (!PhotonServer.reachable)
        {
            Call(b => b.OnFailedToConnectToPhoton(DisconnectCause.ExceptionOnConnect));
            return false;
        }
        online = true;
        Call(b => b.OnConnectedToMaster());
        return true;
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        var open = PhotonServer.rooms.FirstOrDefault(r => r.IsOpen && r.PlayerCount < r.MaxPlayers && (expectedMaxPlayers == 0 || r.MaxPlayers == expectedMaxPlayers));
        if (open == null)
            Call(b => b.OnPhotonRandomJoinFailed(new object[] { (short)32760, "No match found" }));
        else
            Join(open, false);
        return true;
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        var created = new Room
        {
            Name = roomName ?? Guid.NewGuid().ToString(),
            CustomProperties = roomOptions.CustomRoomProperties ?? new Hashtable(),
            MaxPlayers = roomOptions.MaxPlayers,
            IsOpen = roomOptions.IsOpen
        };
        PhotonServer.rooms.Add(created);
        Join(created, true);
        return true;
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        var existing = PhotonServer.rooms.FirstOrDefault(r => r.Name == roomName);
        if (existing == null)
            return CreateRoom(roomName, roomOptions, typedLobby);
        Join(existing, false);
        return true;
    }

    static void Join(Room joined, bool asMaster)
    {
        joined.PlayerCount++;
        room = joined;
        isMaster = asMaster;
        Call(b => b.OnJoinedRoom());
    }

    /// <summary>Leaves the room and the server, or ends offline mode, as PUN does.</summary>
    public static void Disconnect()
    {
        if (room != null && --room.PlayerCount == 0)
            PhotonServer.rooms.Remove(room);
        room = null;
        online = offlineMode = false;
        Call(b => b.OnDisconnectedFromPhoton());
    }

    public static void LoadLevel(string levelName) => SceneManager.LoadScene(levelName);

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data) =>
        Spawn(prefabName, position, rotation, player);

    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data) =>
        Spawn(prefabName, position, rotation, null);

    static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, PhotonPlayer owner)
    {
        var spawned = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(prefabName), position, rotation);
        var view = spawned.GetComponent<PhotonView>();
        if (view != null)
            view.owner = owner;
        return spawned;
    }

    public static void Destroy(GameObject targetGo) => UnityEngine.Object.Destroy(targetGo);

    static void Call(Action<Photon.PunBehaviour> callback)
    {
        foreach (var b in UnityEngine.Object.FindObjectsOfType<Photon.PunBehaviour>())
            callback(b);
    }
}
