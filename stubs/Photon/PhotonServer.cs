// Stand-in for the Photon game server: its rooms, and the other players' clients as the host drives them.
using System;
using System.Collections.Generic;
using System.Globalization;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// The server's part, driven by the host example: it refuses or takes connections, and other players
/// join, spawn, send RPCs, serialized updates and properties, and leave, as their own clients would.
/// </summary>
public static class PhotonServer
{
    public static bool down;
    internal static List<Room> rooms = new List<Room>();
    static List<KeyValuePair<int, Action>> callbacks = new List<KeyValuePair<int, Action>>();
    static Dictionary<int, List<object>> sent = new Dictionary<int, List<object>>();
    static List<Cached> replay;
    static int nextPlayerId;
    static int nextViewId;

    /// <summary>A new server and a new local client, hooked into the engine's frame.</summary>
    public static void Reset()
    {
        down = false;
        rooms.Clear();
        callbacks.Clear();
        sent.Clear();
        replay = null;
        nextPlayerId = 2;
        nextViewId = 1;
        PhotonNetwork.player = new PhotonPlayer(1, string.Empty);
        PhotonNetwork.room = null;
        PhotonNetwork.connected = false;
        PhotonNetwork.offlineMode = false;
        PhotonNetwork.isMessageQueueRunning = true;
        EngineHost.frameHook -= Tick;
        EngineHost.frameHook += Tick;
    }

    /// <summary>Another player joins the local player's room with these properties.</summary>
    public static PhotonPlayer Join(string name, Hashtable properties)
    {
        PhotonPlayer p = new PhotonPlayer(nextPlayerId++, name);
        Merge(p.customProperties, properties);
        PhotonNetwork.room.players.Add(p);
        EngineHost.Broadcast("OnPhotonPlayerConnected", p);
        return p;
    }

    public static void Leave(PhotonPlayer p)
    {
        Remove(PhotonNetwork.room, p);
        EngineHost.Broadcast("OnPhotonPlayerDisconnected", p);
        PhotonNetwork.DestroyPlayerObjects(p);
    }

    /// <summary>A player leaves a room: the master role passes to the player longest in it, and a room with nobody left is gone.</summary>
    internal static void Remove(Room r, PhotonPlayer p)
    {
        r.players.Remove(p);
        r.cache.RemoveAll(c => c.owner == p);
        if (r.master == p)
        {
            r.master = r.playerCount > 0 ? r.players[0] : null;
        }
        if (r.playerCount == 0)
        {
            rooms.Remove(r);
        }
    }

    /// <summary>A player's client instantiates a networked prefab; its view is owned by that player.</summary>
    public static GameObject Spawn(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation)
    {
        GameObject prefab = Resources.Load(prefabName) as GameObject;
        if (prefab == null)
        {
            Debug.Log("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder.");
            return null;
        }
        Cached spawn = new Cached { owner = owner, viewID = owner.ID * 1000 + nextViewId++, prefab = prefabName, position = position, rotation = rotation };
        Cache.Add(spawn);
        return Create(spawn);
    }

    static GameObject Create(Cached spawn)
    {
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(spawn.prefab), spawn.position, spawn.rotation);
        PhotonView view = go.GetComponent<PhotonView>();
        view.owner = spawn.owner;
        view.viewID = spawn.viewID;
        return go;
    }

    /// <summary>An RPC from another player's client reaches this view here.</summary>
    public static void RPC(PhotonView view, string methodName, params object[] parameters) { view.Execute(methodName, parameters); }

    /// <summary>
    /// An RPC from another player's client that a later joiner gets too: one it sends AllBuffered, or
    /// one it answers each newcomer with, as GameManager.OnPhotonPlayerConnected does.
    /// </summary>
    public static void BufferedRPC(PhotonView view, string methodName, params object[] parameters)
    {
        Buffer(view.owner, view, methodName, parameters);
        view.Execute(methodName, parameters);
    }

    /// <summary>The local player's room keeps an RPC that a player sent on a view, for late joiners.</summary>
    internal static void Buffer(PhotonPlayer sender, PhotonView view, string methodName, object[] parameters)
    {
        Cache.Add(new Cached { owner = sender, viewID = view.viewID, method = methodName, parameters = parameters });
    }

    /// <summary>Another client's serialized update of its view, read by the view's scripts.</summary>
    public static void Serialize(PhotonView view, params object[] values)
    {
        PhotonStream stream = new PhotonStream(false);
        stream.data.AddRange(values);
        sent[view.viewID] = stream.data;
        EngineHost.SendAll(view.gameObject, "OnPhotonSerializeView", stream, new PhotonMessageInfo());
    }

    /// <summary>What was last sent for a view: by the local client for its own, or by another player's client.</summary>
    public static List<object> LastSent(PhotonView view)
    {
        List<object> values;
        return sent.TryGetValue(view.viewID, out values) ? values : null;
    }

    /// <summary>Sets each changed property; no changes (null) leaves them.</summary>
    internal static void Merge(Hashtable target, Hashtable changes)
    {
        foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(changes ?? new Hashtable()))
        {
            target[pair.Key] = pair.Value;
        }
    }

    /// <summary>
    /// What a room keeps for late joiners: a networked instantiation (prefab set) or an RPC on a view,
    /// from the player that owns or sent it.
    /// </summary>
    internal class Cached
    {
        internal PhotonPlayer owner;
        internal int viewID;
        internal string prefab;
        internal Vector3 position;
        internal Quaternion rotation;
        internal string method;
        internal object[] parameters;
    }

    static List<Cached> Cache { get { return PhotonNetwork.room == null ? new List<Cached>() : PhotonNetwork.room.cache; } }

    /// <summary>The local player's room stops keeping what matches.</summary>
    internal static void Forget(Predicate<Cached> match) { Cache.RemoveAll(match); }

    /// <summary>The local client has joined a room: OnJoinedRoom on the next frame, and what the room keeps by then once the message queue runs.</summary>
    internal static void Joined(Room r)
    {
        Later(() => { EngineHost.Broadcast("OnJoinedRoom"); replay = new List<Cached>(r.cache); });
    }

    /// <summary>A callback sent to every active script on the next frame.</summary>
    internal static void Later(string callback, params object[] args) { Later(() => EngineHost.Broadcast(callback, args)); }

    static void Later(Action action) { callbacks.Add(new KeyValuePair<int, Action>(EngineHost.frame + 1, action)); }

    internal static void PrintSent(string methodName, object[] parameters, string to)
    {
        List<string> args = new List<string>();
        foreach (object p in parameters)
        {
            args.Add(Format(p));
        }
        Debug.Log("RPC " + methodName + "(" + string.Join(", ", args) + ") -> " + to);
    }

    static string Format(object value)
    {
        if (value is Array array)
        {
            List<string> items = new List<string>();
            foreach (object item in array)
            {
                items.Add(Format(item));
            }
            return "[" + string.Join(", ", items) + "]";
        }
        return Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    /// <summary>Each frame: due callbacks; a joined room's kept objects and RPCs; ten times a second, each own view's state goes out.</summary>
    static void Tick()
    {
        foreach (KeyValuePair<int, Action> c in callbacks.ToArray())
        {
            if (c.Key <= EngineHost.frame)
            {
                callbacks.Remove(c);
                c.Value();
            }
        }
        if (replay != null && PhotonNetwork.isMessageQueueRunning)
        {
            Replay(replay.FindAll(c => Cache.Contains(c)));
            replay = null;
        }
        if (EngineHost.frame % 5 != 0 || PhotonNetwork.room == null)
        {
            return;
        }
        foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
        {
            if (view.isMine)
            {
                PhotonStream stream = new PhotonStream(true);
                EngineHost.SendAll(view.gameObject, "OnPhotonSerializeView", stream, new PhotonMessageInfo());
                sent[view.viewID] = stream.data;
            }
        }
    }

    /// <summary>Each kept instantiation is made again with the other client's last state, and each kept RPC runs on its view if that is there.</summary>
    static void Replay(List<Cached> kept)
    {
        foreach (Cached c in kept)
        {
            if (c.prefab != null)
            {
                PhotonView made = Create(c).GetComponent<PhotonView>();
                if (sent.ContainsKey(c.viewID))
                {
                    Serialize(made, sent[c.viewID].ToArray());
                }
                continue;
            }
            PhotonView view = Array.Find(UnityEngine.Object.FindObjectsOfType<PhotonView>(), v => v.viewID == c.viewID);
            if (view != null)
            {
                view.Execute(c.method, c.parameters);
            }
        }
    }
}
