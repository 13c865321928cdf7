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
    static int nextPlayerId;
    static int nextViewId;

    /// <summary>A new server and a new local client, hooked into the engine's frame.</summary>
    public static void Reset()
    {
        down = false;
        rooms.Clear();
        callbacks.Clear();
        sent.Clear();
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
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
        PhotonView view = go.GetComponent<PhotonView>();
        view.owner = owner;
        view.viewID = owner.ID * 1000 + nextViewId++;
        return go;
    }

    /// <summary>An RPC from another player's client reaches this view here.</summary>
    public static void RPC(PhotonView view, string methodName, params object[] parameters) { view.Execute(methodName, parameters); }

    /// <summary>Another client's serialized update of its view, read by the view's scripts.</summary>
    public static void Serialize(PhotonView view, params object[] values)
    {
        PhotonStream stream = new PhotonStream(false);
        stream.data.AddRange(values);
        EngineHost.SendAll(view.gameObject, "OnPhotonSerializeView", stream, new PhotonMessageInfo());
    }

    /// <summary>What the local client last wrote for one of its views.</summary>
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

    /// <summary>A callback sent to every active script on the next frame.</summary>
    internal static void Later(string callback, params object[] args)
    {
        callbacks.Add(new KeyValuePair<int, Action>(EngineHost.frame + 1, () => EngineHost.Broadcast(callback, args)));
    }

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

    /// <summary>Each frame: due callbacks; ten times a second, each own view's state goes out.</summary>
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
}
