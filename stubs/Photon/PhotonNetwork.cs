// Stand-in for the Photon (PUN) network library's client: connection, rooms, players, views and RPCs.
using System;
using System.Collections.Generic;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    /// <summary>Photon's Hashtable: the indexer gives null for a missing key.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object v; TryGetValue(key, out v); return v; }
            set { base[key] = value; }
        }
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
    }
}

[AttributeUsage(AttributeTargets.Method)]
public sealed class PunRPC : Attribute { }

public enum PhotonTargets { All, Others, AllBuffered }

public enum DisconnectCause { ExceptionOnConnect, MaxCcuReached }

public struct PhotonMessageInfo { }

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions
{
    public string[] customRoomPropertiesForLobby;
    public Hashtable customRoomProperties;
    public bool isVisible = true;
    public int maxPlayers;
}

public class PhotonPlayer
{
    public string name;
    public int ID;
    public Hashtable customProperties = new Hashtable();

    public PhotonPlayer(int id, string name) { ID = id; this.name = name; }

    public bool isLocal { get { return this == PhotonNetwork.player; } }

    public void SetCustomProperties(Hashtable changes) { PhotonServer.Merge(customProperties, changes); }

    public override string ToString() { return name; }
}

public class Room
{
    public Hashtable customProperties = new Hashtable();
    public bool open = true;
    public int maxPlayers;
    internal List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal PhotonPlayer master;
    internal List<PhotonServer.Cached> cache = new List<PhotonServer.Cached>();

    public int playerCount { get { return players.Count; } }

    public void SetCustomProperties(Hashtable changes) { PhotonServer.Merge(customProperties, changes); }
}

public class PhotonStream
{
    internal List<object> data = new List<object>();
    int read;

    public PhotonStream(bool write) { isWriting = write; }

    public bool isWriting { get; private set; }
    public void SendNext(object value) { data.Add(value); }
    public object ReceiveNext() { return data[read++]; }
}

public class PhotonView : UnityEngine.MonoBehaviour
{
    public int viewID;
    public PhotonPlayer owner;

    public bool isMine { get { return owner == PhotonNetwork.player; } }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        string[] others = Array.ConvertAll(PhotonNetwork.otherPlayers, p => p.name);
        if (others.Length > 0)
        {
            PhotonServer.PrintSent(methodName, parameters, string.Join(", ", others));
        }
        if (target == PhotonTargets.AllBuffered)
        {
            PhotonServer.Buffer(PhotonNetwork.player, this, methodName, parameters);
        }
        if (target != PhotonTargets.Others)
        {
            Execute(methodName, parameters);
        }
    }

    public void RPC(string methodName, PhotonPlayer target, params object[] parameters)
    {
        if (target != null && target.isLocal)
        {
            Execute(methodName, parameters);
        }
        else
        {
            PhotonServer.PrintSent(methodName, parameters, target == null ? "nobody" : target.name);
        }
    }

    /// <summary>Runs the [PunRPC] method of that name on this view's scripts.</summary>
    internal void Execute(string methodName, object[] parameters)
    {
        foreach (UnityEngine.MonoBehaviour script in GetComponents<UnityEngine.MonoBehaviour>())
        {
            foreach (MethodInfo m in script.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                // This stub takes the first method matching name, [PunRPC] and parameter count,
                // script by script; PUN also checks the argument types against the parameters.
                if (m.Name == methodName && m.IsDefined(typeof(PunRPC)) && m.GetParameters().Length == parameters.Length)
                {
                    EngineHost.Invoke(m, script, parameters);
                    return;
                }
            }
        }
        Debug.Log("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with [PunRPC]");
    }
}

public static class PhotonNetwork
{
    internal static bool connected;
    /// <summary>From 2048 on, the scripts' float sums of times and 300 s stay exact for whole seconds.</summary>
    internal static double start = 2048;

    public static PhotonPlayer player = new PhotonPlayer(1, string.Empty);
    public static Room room;
    public static bool offlineMode;
    public static bool autoJoinLobby;
    public static bool isMessageQueueRunning = true;

    public static string playerName { get { return player.name; } set { player.name = value; } }

    /// <summary>The server clock: game seconds plus a start that is not zero.</summary>
    public static double time { get { return start + EngineHost.time; } }

    public static PhotonPlayer[] playerList { get { return room == null ? new PhotonPlayer[0] : room.players.ToArray(); } }

    public static PhotonPlayer[] otherPlayers
    {
        get { return room == null ? new PhotonPlayer[0] : room.players.FindAll(p => p != player).ToArray(); }
    }

    public static bool isMasterClient { get { return room != null && room.master == player; } }

    public static void ConnectUsingSettings(string gameVersion)
    {
        if (PhotonServer.down)
        {
            PhotonServer.Later("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
            return;
        }
        connected = true;
        if (autoJoinLobby)
        {
            PhotonServer.Later("OnJoinedLobby");
        }
    }

    /// <summary>Offline: joins a new local room at once.</summary>
    public static void JoinRandomRoom()
    {
        if (offlineMode)
        {
            Enter(new Room());
            EngineHost.Broadcast("OnJoinedRoom");
            return;
        }
        JoinRandomRoom(new Hashtable(), 0);
    }

    /// <summary>An open room whose properties match and that has room, else OnPhotonRandomJoinFailed.</summary>
    public static void JoinRandomRoom(Hashtable expectedCustomRoomProperties, int expectedMaxPlayers)
    {
        foreach (Room r in PhotonServer.rooms)
        {
            bool match = r.open && (r.maxPlayers == 0 || r.playerCount < r.maxPlayers) && (expectedMaxPlayers == 0 || r.maxPlayers == expectedMaxPlayers);
            foreach (KeyValuePair<object, object> pair in expectedCustomRoomProperties)
            {
                match = match && Equals(r.customProperties[pair.Key], pair.Value);
            }
            if (match)
            {
                Enter(r);
                PhotonServer.Joined(r);
                return;
            }
        }
        PhotonServer.Later("OnPhotonRandomJoinFailed");
    }

    /// <summary>The local player creates the room and becomes its master.</summary>
    public static void CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        Room r = new Room { maxPlayers = roomOptions.maxPlayers };
        PhotonServer.Merge(r.customProperties, roomOptions.customRoomProperties);
        PhotonServer.rooms.Add(r);
        Enter(r);
        PhotonServer.Later("OnJoinedRoom");
    }

    static void Enter(Room r)
    {
        room = r;
        r.players.Add(player);
        if (r.master == null)
        {
            r.master = player;
        }
    }

    public static void LoadLevel(string levelName) { Application.LoadLevel(levelName); }

    /// <summary>A copy of the Resources prefab, its PhotonView owned by the local player with a new view id.</summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
    {
        // The group argument is ignored in this stub; PUN uses it as the new object's interest
        // group.
        return PhotonServer.Spawn(player, prefabName, position, rotation);
    }

    public static void Destroy(PhotonView targetView) { Destroy(targetView.gameObject); }

    /// <summary>Destroys a networked object; the room no longer gives it, or RPCs on it, to late joiners.</summary>
    public static void Destroy(GameObject targetGo)
    {
        // Any client may destroy any view in this stub; PUN lets only the owner or the master
        // client destroy a networked object.
        int id = targetGo.GetComponent<PhotonView>().viewID;
        PhotonServer.Forget(c => c.viewID == id);
        UnityEngine.Object.Destroy(targetGo);
    }

    /// <summary>The room no longer gives the player's buffered RPCs to late joiners.</summary>
    public static void RemoveRPCs(PhotonPlayer targetPlayer) { PhotonServer.Forget(c => c.owner == targetPlayer && c.prefab == null); }

    public static void DestroyPlayerObjects(PhotonPlayer targetPlayer)
    {
        PhotonServer.Forget(c => c.owner == targetPlayer && c.prefab != null);
        foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
        {
            if (view.owner == targetPlayer)
            {
                UnityEngine.Object.Destroy(view.gameObject);
            }
        }
    }

    /// <summary>Leaves the room; OnDisconnectedFromPhoton follows on the next frame.</summary>
    public static void Disconnect()
    {
        if (!connected && room == null)
        {
            return;
        }
        if (room != null)
        {
            PhotonServer.Remove(room, player);
            room = null;
        }
        connected = false;
        offlineMode = false;
        PhotonServer.Later("OnDisconnectedFromPhoton");
    }
}
