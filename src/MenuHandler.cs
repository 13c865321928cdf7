/*
 * Switches the menu panels under the "Menus" object and runs Photon matchmaking for the chosen
 * map. Opening "FindGame" connects with a version-tagged game name. Joining the lobby then tries a
 * random room whose map property matches, and creates one if that fails. Joining a room pauses
 * network messages and loads the game scene. instance lets other scripts refresh the displayed
 * profile.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class MenuHandler : MonoBehaviour {

    public string currentMenu = "Main";
    public string lastMenu = string.Empty;
    public static string map = "Office";
    public static Transform menus;
    public static MenuHandler instance;

    void Awake()
    {
        PhotonNetwork.autoJoinLobby = true;
        Application.targetFrameRate = 120;
        instance = this;
        menus = GameObject.Find("Menus").transform;
        // Every panel starts hidden; openMenu shows one at a time.
        for (int i = 0; i < menus.childCount; i++)
        {
            menus.GetChild(i).gameObject.SetActive(false);
        }
    }

    public void onLoad(string menu)
    {
        switch (menu)
        {
            case "Main":
                Util.getText("Version").text = "v" + Settings.VERSION;
                break;
            case "FindGame":
                PhotonNetwork.playerName = Saving.getValue("name");
                PhotonNetwork.autoJoinLobby = true;
                // Embedding Settings.VERSION in the game version keeps clients of different
                // versions apart.
                PhotonNetwork.ConnectUsingSettings("pixel-warfare-v2-" + Settings.VERSION);
                break;
        }
    }

    void OnJoinedLobby()
    {
        Hashtable expectedCustomRoomProperties = new Hashtable() { { "map", map } };
        print("join map: " + map);
        // Matches only rooms whose map equals the static map and that were created for 6 players.
        PhotonNetwork.JoinRandomRoom(expectedCustomRoomProperties, 6);
    }

    void OnPhotonRandomJoinFailed()
    {
        Debug.Log("Join failed. Creating room...");

        Hashtable expectedCustomRoomProperties = new Hashtable() { { "map", map } };
        print("join map: " + map);
        // Listing map among the lobby properties makes the new room visible to the map filter in
        // JoinRandomRoom.
        string[] lobbyProperties = new string[] { "map" };
        RoomOptions roomOptions = new RoomOptions() { customRoomPropertiesForLobby = lobbyProperties, customRoomProperties = expectedCustomRoomProperties, isVisible = true, maxPlayers = 6 };
        PhotonNetwork.CreateRoom(null, roomOptions, TypedLobby.Default);
    }

    void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        openMenu("Main");
        string message = "Network unavailable";
        // Only a reached concurrent-user limit gets its own text; any other cause reads as network
        // unavailable.
        if (cause == DisconnectCause.MaxCcuReached)
        {
            message = "Game server is full. Please try again later.";
        }

        Util.showMessage("Unable to connect to game server: " + message);
    }

    void OnJoinedRoom()
    {
        Debug.Log("Joined room.");

        foreach(PhotonPlayer player in PhotonNetwork.otherPlayers)
        {
            if (player.name.Equals(PhotonNetwork.playerName))
            {
                // Random.Range with ints excludes the upper bound, so the suffix runs from 1 to
                // 98.
                PhotonNetwork.playerName = PhotonNetwork.playerName + "(" + Random.Range(1, 99) + ")";
            }
        }

        // Pauses the dispatch of incoming network messages while the level loads, so that none
        // arrive before the new scene's objects exist.
        PhotonNetwork.isMessageQueueRunning = false;
        PhotonNetwork.LoadLevel("Test");
    }

    public void refreshInfo()
    {
        Util.getText("PlayerName").text = Saving.getValue("name");
        Util.getText("Balance").text = Saving.getValue("coins");
        Util.getText("Level").text = "(" + Saving.getValue("level") + ")";
        GameObject.Find("RankIcon").GetComponent<UnityEngine.UI.Image>().sprite = Ranking.getRankIcon(Saving.getValue("level"));
    }

    public void loadMap(string map)
    {
        MenuHandler.map = map;
        openMenu("FindGame");
    }

    public void openMenu(string menu)
    {
        // lastMenu holds only a single step of history.
        lastMenu = currentMenu;
        menus.FindChild(currentMenu).gameObject.SetActive(false);
        menus.FindChild(menu).gameObject.SetActive(true);
        currentMenu = menu;
        onLoad(menu);
    }

    public void back()
    {
        if (!lastMenu.Equals(string.Empty))
        {
            menus.FindChild(lastMenu).gameObject.SetActive(true);
            menus.FindChild(currentMenu).gameObject.SetActive(false);
            currentMenu = lastMenu;
            // Clearing it makes a repeated back do nothing until another openMenu call.
            lastMenu = string.Empty;
        }
    }

    public void openTwitter()
    {
        Application.OpenURL("https://twitter.com/example_studio");
    }

}
