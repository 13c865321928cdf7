// The host example: plays Unity's part for the game's scripts, with typed commands for the local player's hands and the other players.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Drives the game's scripts from text commands, one line at a time, stepping the engine one frame
/// after each. The constructor gives every non-const, non-readonly static field of GameManager's
/// assembly back the value it had on the first run. It then starts the engine and the server,
/// registers the Prefabs and Scenes builders and loads the first scene. Run splits a line into
/// words and dispatches on the first word. Local inputs (tap, type, slide, press, drag, touch, key)
/// act on named objects, while Other plays remote players through PhotonServer calls. Screen prints
/// visible texts, sprites and Build's active panels.
/// </summary>
public class Host
{
    /// <summary>The time server's port on 127.0.0.1, where the menu scene points MainMenu's time address.</summary>
    public static int timePort = 8080;

    /// <summary>
    /// Each static field mapped to its value on the first Host's construction, just after the class
    /// constructors ran; all later Hosts in the process reuse it, and its collections are never
    /// handed out, so every run starts alike.
    /// </summary>
    static Dictionary<FieldInfo, object> initial;
    /// <summary>
    /// Where each dragged object stood at its first drag, so every drag offset counts from that
    /// spot.
    /// </summary>
    Dictionary<GameObject, Vector3> rests = new Dictionary<GameObject, Vector3>();

    /// <summary>A new run: the scripts' static state fresh, as Unity gives it when play starts, then scene 0 (or the game scene in dev mode).</summary>
    public Host(string dataFolder, bool devMode = false)
    {
        // Taken once, before any scene has run, so it holds the initializers' values rather than a
        // later run's leftovers.
        if (initial == null)
        {
            initial = new Dictionary<FieldInfo, object>();
            foreach (Type t in typeof(GameManager).Assembly.GetTypes())
            {
                // Forcing the class constructor first makes the static initializers set the fields
                // before they are read.
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // const fields can't be set through reflection, and readonly ones are left as
                    // their class constructor made them.
                    if (!f.IsLiteral && !f.IsInitOnly)
                    {
                        initial[f] = f.GetValue(null);
                    }
                }
            }
        }
        foreach (KeyValuePair<FieldInfo, object> field in initial)
        {
            object v = field.Value;
            // Arrays get a shallow Clone, and other collections a new instance built from the
            // snapshot (a List<T> gets new List<T>(snapshot)), so a run that fills a static list
            // leaves the snapshot untouched. Any other value, null included, goes back as it was.
            field.Key.SetValue(null, v is Array ? ((Array)v).Clone() : v is System.Collections.ICollection ? Activator.CreateInstance(v.GetType(), v) : v);
        }
        // Statics are restored before the engine starts so no script sees the last run's state;
        // prefabs and scenes are registered before LoadScene needs them.
        EngineHost.Start(dataFolder);
        PhotonServer.Reset();
        Prefabs.Register();
        Scenes.Register(devMode);
        // Dev mode loads the game scene by its name Test, otherwise index 0, the menu; the cast
        // lets one conditional give a string or an int.
        EngineHost.LoadScene(devMode ? "Test" : (object)0);
        EngineHost.Step();
    }

    public static void Main(string[] args)
    {
        List<string> rest = new List<string>(args);
        // --dev may stand anywhere; the first other argument names the data folder, save when
        // there is none.
        bool dev = rest.Remove("--dev");
        Host host = new Host(rest.Count > 0 ? rest[0] : "save", dev);
        string line;
        while ((line = Console.ReadLine()) != null && host.Run(line))
        {
        }
    }

    /// <summary>Runs one command and one frame after it; false on quit.</summary>
    public bool Run(string line)
    {
        // Split on single spaces, so two spaces in a row give an empty word; an empty line gives
        // the word "" and runs as a no-op frame.
        string[] a = line.Trim().Split(' ');
        // Everything from the third word on, spaces kept: type NameInput Ann Lee gives Ann Lee.
        string rest = a.Length > 2 ? string.Join(" ", a, 2, a.Length - 2) : string.Empty;
        // tap takes the rest of the line as the name, so names with spaces (Little Town) are found.
        string name = a[0] == "tap" ? string.Join(" ", a, 1, a.Length - 1) : a.Length > 1 ? a[1] : null;
        // Null when the line has one word or no object has that name; a command that then uses it
        // throws into the catch below.
        GameObject target = name != null ? GameObject.Find(name) : null;
        try
        {
            Command(a, rest, name, target);
        }
        catch (Exception e)
        {
            // A failing command is only reported; the frame below still runs and the loop goes on.
            Console.WriteLine("Command failed: " + line + ": " + e.Message);
        }
        if (a[0] == "quit")
        {
            return false;
        }
        // quit has returned before this, so no frame follows it.
        EngineHost.Step();
        return true;
    }

    void Command(string[] a, string rest, string name, GameObject target)
    {
        switch (a[0])
        {
            case "":
            case "quit":
                break;
            case "wait":
                // Starts at 1 because Run steps one more frame after the command: wait 1 gives
                // round(1 / 0.02) = 50 frames, 49 here and one after; wait 0.01 rounds 0.5 to
                // even, 0, and steps none here.
                for (int i = 1; i < Math.Round(Number(a[1]) / 0.02); i++)
                {
                    EngineHost.Step();
                }
                break;
            case "screen":
                Screen();
                break;
            case "tap":
                // Null both for a missing object and for one without a Button; onClick.Invoke then
                // calls the listeners directly, with no pointer events.
                Button button = target == null ? null : target.GetComponent<Button>();
                if (button == null)
                {
                    Console.WriteLine("No active button " + name);
                }
                else
                {
                    button.onClick.Invoke();
                }
                break;
            case "type":
                target.GetComponent<InputField>().text = rest;
                break;
            case "slide":
                target.GetComponent<Scrollbar>().value = Number(a[2]);
                break;
            case "press":
            case "drag":
                Pointer(target, true);
                if (a[0] == "drag")
                {
                    // Only the first drag records the rest, so drags don't add up: drag Joystick
                    // 20 0 aims 20 units right of where the joystick first stood, however far
                    // earlier drags moved it.
                    if (!rests.ContainsKey(target))
                    {
                        rests[target] = target.transform.position;
                    }
                    PointerEventData drag = new PointerEventData { position = rests[target] + new Vector3(Number(a[2]), Number(a[3]), 0) };
                    foreach (IDragHandler h in target.GetComponents<IDragHandler>())
                    {
                        h.OnDrag(drag);
                    }
                }
                break;
            case "release":
                Pointer(target, false);
                break;
            case "touch":
                EngineHost.SetTouches(new Vector2(Number(a[1]), Number(a[2])));
                break;
            case "untouch":
                EngineHost.SetTouches();
                break;
            case "key":
                // Enum.Parse needs the exact KeyCode name; an unknown one throws and Run reports
                // it.
                EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1]));
                break;
            case "server":
                // Any word but down brings the server back; while down, connecting fails with
                // OnFailedToConnectToPhoton.
                PhotonServer.down = a[1] == "down";
                break;
            default:
                Other(a, rest);
                break;
        }
    }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static void Pointer(GameObject target, bool down)
    {
        // Down and up both report the object's current position, and only its MonoBehaviours are
        // asked for handlers.
        PointerEventData data = new PointerEventData { position = target.transform.position };
        foreach (MonoBehaviour script in target.GetComponents<MonoBehaviour>())
        {
            if (down && script is IPointerDownHandler)
            {
                ((IPointerDownHandler)script).OnPointerDown(data);
            }
            if (!down && script is IPointerUpHandler)
            {
                ((IPointerUpHandler)script).OnPointerUp(data);
            }
        }
    }

    /// <summary>The other players' commands, as their own clients would send them through the server.</summary>
    static void Other(string[] a, string rest)
    {
        // Looked up by the second word for every command; join replaces both, and with an unknown
        // name the commands that use them throw into Run's catch.
        PhotonPlayer player = a.Length > 1 ? GameManager.getPhotonPlayerByName(a[1]) : null;
        Transform avatar = a.Length > 1 ? GameManager.getPlayerTransformByName(a[1]) : null;
        PhotonView view = avatar == null ? null : avatar.GetComponent<PhotonView>();
        switch (a[0])
        {
            case "join":
                player = PhotonServer.Join(a[1], new Hashtable { { "team", int.Parse(a[2]) }, { "kills", 0 }, { "deaths", 0 }, { "level", 1 } });
                // Needs the game scene with a map picked, as currentMap is read here.
                Transform spawn = GameManager.instance.currentMap.transform.Find("Spawn");
                // Ahead of the local player, who spawns facing the world's -x, and facing it.
                Quaternion facing = Quaternion.Euler(0, 180, 0);
                Vector3 at = spawn.position - Vector3.right * 10;
                view = PhotonServer.Spawn(player, "Player v2", at, facing).GetComponent<PhotonView>();
                // What the player's client also tells each newcomer, as GameManager.OnPhotonPlayerConnected does.
                PhotonServer.BufferedRPC(view, "setNameTag", a[1]);
                PhotonServer.BufferedRPC(view, "setSkin", Prefabs.Skins[0]);
                // Custom weapons only when both a fourth and a fifth word are given; otherwise
                // FNSCAR and Glock, each with the Stock skin.
                PhotonServer.BufferedRPC(view, "setWeapons", a.Length > 4 ? new[] { a[3], a[4] } : new[] { "FNSCAR", "Glock" }, new[] { "Stock", "Stock" }, 0);
                // A first state update, so the avatar has its spawn position and facing before any
                // move.
                PhotonServer.Serialize(view, at, facing, facing, 0f, false, false);
                break;
            case "leave":
                PhotonServer.Leave(player);
                break;
            case "score":
                player.SetCustomProperties(new Hashtable { { "kills", int.Parse(a[2]) }, { "deaths", int.Parse(a[3]) } });
                break;
            case "hit":
                Transform me = GameManager.gameShell.localPlayer;
                if (me == null)
                {
                    Console.WriteLine("No local avatar to hit");
                    break;
                }
                // Damage from the third word, credited to the player named by the second, sent to
                // the local avatar's view.
                PhotonServer.RPC(me.GetComponent<PhotonView>(), "takeDamage", Number(a[2]), a[1]);
                break;
            case "move":
                Vector3 to = new Vector3(Number(a[2]), Number(a[3]), Number(a[4]));
                // Keeps the avatar's current rotation; a sixth word firing sets the last flag.
                PhotonServer.Serialize(view, to, avatar.rotation, avatar.rotation, 0.2f, true, a.Length > 5 && a[5] == "firing");
                break;
            case "drop":
                WeaponControl weapons = avatar.GetComponent<WeaponControl>();
                Transform gun = weapons.currentWeapon.transform;
                // The pickup prefab is the current weapon's name plus _obj, as Prefabs registers
                // them, spawned for that player where the gun is.
                GameObject dropped = PhotonServer.Spawn(player, weapons.currentWeaponName + "_obj", gun.position, gun.rotation);
                // Buffered, so late joiners also get the pickup's ammo, clip and skin.
                PhotonServer.BufferedRPC(dropped.GetComponent<PhotonView>(), "drop", weapons.currentWeapon.ammo, weapons.currentWeapon.clipAmmo, weapons.skins[weapons.weaponIndex]);
                break;
            case "say":
                // say Ann hi there sends <Ann> hi there.
                PhotonServer.RPC(view, "sendMessage", "<" + a[1] + "> " + rest);
                break;
            default:
                Console.WriteLine("Unknown command " + a[0]);
                break;
        }
    }

    /// <summary>Each active Text and TextMesh, the sprite of each active Image that has one, and the active panels.</summary>
    static void Screen()
    {
        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            Console.WriteLine(t.name + ": " + t.text);
        }
        foreach (TextMesh t in UnityEngine.Object.FindObjectsOfType<TextMesh>())
        {
            // Assumes each TextMesh's parent has a PhotonView; the owner prints as its name.
            Console.WriteLine("Nametag over " + t.transform.parent.GetComponent<PhotonView>().owner + ": " + t.text);
        }
        foreach (Image i in UnityEngine.Object.FindObjectsOfType<Image>())
        {
            if (i.sprite != null)
            {
                Console.WriteLine(i.name + " image: " + i.sprite.name);
            }
        }
        // activeInHierarchy leaves out a panel that is on itself but has an inactive parent.
        List<string> shown = new List<string>();
        foreach (GameObject panel in Build.panels)
        {
            if (panel.activeInHierarchy)
            {
                shown.Add(panel.name);
            }
        }
        Console.WriteLine("panels: " + string.Join(", ", shown));
    }
}
