using System;
using UnityEngine;
using UnityEngine.UI;
using ExitGames.Client.Photon;

/// <summary>
/// Manages global data and is the main manager script.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager instance;
    public static bool readyToSpawn = false;
    public static GameShell gameShell;
    public static Crosshair crosshair;
    public static FireButton fireButton;
    public string roomName = string.Empty;
    public bool devMode;
    public string nextMap = string.Empty;
    public GameObject deathCamera;
    public GameObject[] maps;
    public GameObject currentMap;

    /// <summary>
    /// Initializes the game and its global settings.
    /// </summary>
    void Start()
    {
        if (devMode)
        {
            PhotonNetwork.offlineMode = true;
            PhotonNetwork.JoinRandomRoom();
        }

        if (Saving.needsSave)
        {
            Saving.needsSave = false;
            Saving.saveGame();
        }
        Shader.globalMaximumLOD = 100;
        crosshair = this.GetComponent<Crosshair>();
        fireButton = GameObject.Find("FireBtn").GetComponent<FireButton>();
        instance = this;

        this.gameObject.AddComponent(typeof(TeamDeathmatch));
        gameShell = this.GetComponent<TeamDeathmatch>();
        gameShell.init();

        PhotonNetwork.isMessageQueueRunning = true;

        nextMap = MenuHandler.map;

        if (PhotonNetwork.isMasterClient)
        {

            // Team numbers are counted before this client's own "team" property is set, so the
            // master client is not yet counted in either team.
            int red = getTeamCount(1);
            int blue = getTeamCount(2);

            int team = 2;
            // Ties go to team 1, so the first player into an empty room always lands on team 1.
            if (blue >= red)
            {
                team = 1;
            }
            else
            {
                team = 2;
            }

            if (devMode)
            {
                // Dev mode skips saved data and starts at level 1, so no saved "level" value is
                // needed.
                PhotonNetwork.player.SetCustomProperties(new Hashtable() { { "team", team }, { "kills", 0 }, { "deaths", 0 }, { "level", 1 } });
            }
            else
            {
                // Throws a FormatException if the saved "level" value is missing or not an
                // integer.
                PhotonNetwork.player.SetCustomProperties(new Hashtable() { { "team", team }, { "kills", 0 }, { "deaths", 0 }, { "level", int.Parse(Saving.getValue("level")) } });
            }
            // The start time is written here and read back by GameShell to drive the shared
            // 300-second clock.
            Hashtable customProperties = PhotonNetwork.room.customProperties;
            // Hashtable.Add throws if "start" already exists in the room properties, for example
            // if this code runs again in the same room.
            customProperties.Add("start", PhotonNetwork.time);
            PhotonNetwork.room.SetCustomProperties(customProperties);
            print("master client");
        }
        else
        {
            // These counts follow the same rule as the master branch, since team 1 is counted
            // first and the tie goes to team 1.
            int redTeamCount = getTeamCount(1);
            int blueTeamCount = getTeamCount(2);

            int playerTeam = 2;
            if (blueTeamCount >= redTeamCount)
            {
                playerTeam = 1;
            }
            else
            {
                playerTeam = 2;
            }

            PhotonNetwork.player.SetCustomProperties(new Hashtable() { { "team", playerTeam }, { "kills", 0 }, { "deaths", 0 }, { "level", int.Parse(Saving.getValue("level")) } });

            gameShell.playerTeam = playerTeam;
            // Only non-master clients set this flag here, and the master client never sets it in
            // Start.
            readyToSpawn = true;
        }

        // Null entries in the maps array are skipped, and every map whose name matches nextMap is
        // activated.
        foreach (GameObject m in maps)
        {
            if (m == null)
            {
                continue;
            }
            if (m.name.Equals(nextMap))
            {
                instance.currentMap = m;
                m.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Gets the current UTC time in milliseconds since the epoch.
    /// </summary>
    /// <returns></returns>
    public static long GetCurrentUnixTimestampMillis()
    {
        // Casting to long truncates the fraction, so 1.9 ms gives 1.
        return (long)(DateTime.UtcNow - UnixEpoch).TotalMilliseconds;
    }

    /// <summary>
    /// Gets the current UTC time in seconds since the epoch.
    /// </summary>
    /// <returns></returns>
    public static long GetCurrentUnixTimestampSeconds()
    {
        return (long)(DateTime.UtcNow - UnixEpoch).TotalSeconds;
    }
    /// <summary>
    /// This field must be a UTC epoch, because subtracting it from DateTime.UtcNow would be offset
    /// by the local zone if the kinds did not match.
    /// </summary>
    private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    /// <summary>
    /// Handles general updates for the script.
    /// </summary>
    void Update()
    {
        
    }

    /// <summary>
    /// Handles what to do after this player is disconnected from the game server.
    /// </summary>
    void OnDisconnectedFromPhoton()
    {
        // Experience earned this match is saved before the scene reloads and then cleared, so it
        // is counted once.
        Saving.incrementValue("xp", gameShell.tempXP);
        Saving.saveGame();
        gameShell.tempXP = 0;
        // Scene 0 is loaded after the save, which returns the player to the first scene in the
        // build list.
        Application.LoadLevel(0);
    }

    /// <summary>
    /// Forcefully disconnects the player from the game server and sends them back to the main menu.
    /// </summary>
    public void mainMenu()
    {
        PhotonNetwork.Disconnect();
    }

    /// <summary>
    /// Displays a rewarded video ad from the death screen.
    /// </summary>
    public void showVideoAd()
    {
        MyV4VC.instance.PlayV4VCAd(MyV4VC.instance.zoneId, false, true);
        // The child index must match the ad button's position under the death screen, or the wrong
        // object is hidden.
        gameShell.deathScreen.transform.GetChild(2).gameObject.SetActive(false);
    }

    /// <summary>
    /// Displays a rewarded video ad from the game over screen.
    /// </summary>
    public void showVideoAdGameOver()
    {
        MyV4VC.instance.PlayV4VCAd(MyV4VC.instance.zoneId, false, true);
        // This hides the object found by the path child 1, then child 2, then child 1 under the
        // game over screen, so it breaks if that hierarchy changes.
        gameShell.gameOver.transform.GetChild(1).GetChild(2).GetChild(1).gameObject.SetActive(false);
    }

    /// <summary>
    /// Sends a message through the local player.
    /// </summary>
    /// <param name="message"></param>
    public static void sendMessage(string message)
    {
        if (gameShell != null && gameShell.localPlayer != null)
        {
            gameShell.localPlayer.GetComponent<NetworkPlayer>().sendMessage(message);
        }
    }

    /// <summary>
    /// Gets the map to play.
    /// </summary>
    /// <returns>Map name</returns>
    public string getRandomMap()
    {
        // This always returns the same name, whatever the maps array holds.
        return "Little Town";
    }

    /// <summary>
    /// The local player's name tag, weapons and skin are sent only to the newcomer, so a late
    /// joiner can draw this avatar correctly.
    /// </summary>
    void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        sendMessage(newPlayer.name + " connected.");
        if (gameShell != null && gameShell.localPlayer != null)
        {
            print("send new player");
            gameShell.localPlayer.GetComponent<PhotonView>().RPC("setNameTag", newPlayer, PhotonNetwork.player.name);
            WeaponControl weap = gameShell.localPlayer.GetComponent<WeaponControl>();
            gameShell.localPlayer.GetComponent<PhotonView>().RPC("setWeapons", newPlayer, weap.weapons, weap.skins, weap.weaponIndex);
            gameShell.localPlayer.GetComponent<PhotonView>().RPC("setSkin", newPlayer, Saving.getValue("character"));
        }
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        // This ignores the event when it refers to this client.
        if (otherPlayer == PhotonNetwork.player)
        {
            return;
        }
        sendMessage(otherPlayer.name + " disconnected.");
        // Only the master client adjusts the team tallies, which stay as they are when no local
        // player exists.
        if (PhotonNetwork.isMasterClient && gameShell != null && gameShell.localPlayer != null)
        {
            object teamObject = 0;
            if (otherPlayer.customProperties.TryGetValue("team", out teamObject))
            {
                // A player without a "team" property leaves both tallies unchanged.
                if ((int)teamObject == 1)
                {
                    gameShell.redTeam--;
                }
                else
                {
                    gameShell.blueTeam--;
                }
            }
        }
    }

    /// <summary>
    /// Starts the game.
    /// </summary>
    public void loadGame()
    {
        PhotonPlayer player = PhotonNetwork.player;
        Hashtable ht = new Hashtable();
        ht.Add("team", gameShell.playerTeam);
        ht.Add("kills", 0);
        ht.Add("deaths", 0);
        ht.Add("level", int.Parse(Saving.getValue("level")));
        player.SetCustomProperties(ht);

        // Buffered RPCs and owned objects are removed first, so old ones are not replayed to late
        // joiners or left in the world after respawning.
        PhotonNetwork.RemoveRPCs(PhotonNetwork.player);
        PhotonNetwork.DestroyPlayerObjects(PhotonNetwork.player);
        if (gameShell.localPlayer != null)
        {
            PhotonNetwork.Destroy(gameShell.localPlayer.GetComponent<PhotonView>());
        }
        gameShell.gameOver.SetActive(false);
        gameShell.scoreboard.SetActive(false);

        // The master writes a new start, as Start does, and each client takes it up through
        // GameShell's clock, so the new round runs its full 300 seconds.
        if (PhotonNetwork.isMasterClient)
        {
            Hashtable customProperties = PhotonNetwork.room.customProperties;
            customProperties["start"] = PhotonNetwork.time;
            PhotonNetwork.room.SetCustomProperties(customProperties);
        }
        gameShell.gameStart = 0;
        gameShell.timeRemaining = 300;
        gameShell.lastTimeRemaining = gameShell.timeRemaining - 1;

        gameShell.inProgress = true;
        deathCamera.SetActive(false);
        gameShell.deathScreen.SetActive(false);
        gameShell.dead = false;
        // The spawn runs after inProgress is set, so the new round is live when the player
        // appears.
        gameShell.spawnPlayer();
        gameShell.resetScoreBars();
    }

    /// <summary>
    /// Saves the user's settings to the global game settings.
    /// </summary>
    public void saveSettings()
    {
        float sensi = GameObject.Find("Sensitivity").GetComponent<Scrollbar>().value;
        PlayerPrefs.SetFloat("sensitivity", sensi);
        if (gameShell != null && gameShell.localPlayer != null)
        {
            // The stored value is the raw scrollbar value from 0 to 1, while the live control uses
            // twice that, so 0.5 becomes 1.0.
            gameShell.localPlayer.GetComponent<TouchControl>().sensitivity = (sensi * 2);
        }
        GameObject.Find("SettingsMenu").SetActive(false);
    }

    /// <summary>
    /// Returns the transform of the player with the given name.
    /// </summary>
    /// <param name="name">The player name.</param>
    /// <returns></returns>
    public static Transform getPlayerTransformByName(string name)
    {
        GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
        // Any exception during the search gives null, the same result as no match.
        try
        {
            for (int i = 0; i < players.Length; i++)
            {
                if (players[i].GetComponent<PhotonView>() != null && players[i].GetComponent<PhotonView>().owner != null
                    && players[i].GetComponent<PhotonView>().owner.name.Equals(name))
                {
                    return players[i].transform;
                }
            }
            return null;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Gets the photon player by the name given.
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static PhotonPlayer getPhotonPlayerByName(string name)
    {
        foreach (PhotonPlayer p in PhotonNetwork.playerList)
        {
            // This finds the first player whose name matches. It throws if a player's name is
            // null.
            if (p.name.Equals(name))
            {
                return p;
            }
        }
        return null;
    }

    /// <summary>
    /// Gets the team of the player with the given name
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public static int getPlayerTeam(string name)
    {
        PhotonPlayer player = getPhotonPlayerByName(name);
        if (player == null)
        {
            // The result is 0 when the player is unknown and -1 when the player has no "team"
            // property.
            return 0;
        }
        object teamObject;
        if (player.customProperties.TryGetValue("team", out teamObject))
        {
            // The cast assumes "team" was stored as an int. Any other boxed type throws an
            // InvalidCastException.
            return (int)teamObject;
        }
        return -1;
    }

    /// <summary>
    /// Gets the number of players on the team given.
    /// </summary>
    /// <param name="teamNum"></param>
    /// <returns></returns>
    public static int getTeamCount(int teamNum)
    {
        int teamCount = 0;

        foreach (PhotonPlayer player in PhotonNetwork.playerList)
        {
            object teamObj;

            // Players who have not set "team" yet are not counted.
            if (player.customProperties.TryGetValue("team", out teamObj) && (int)teamObj == teamNum)
            {
                teamCount++;
            }
        }
        return teamCount;
    }
}
