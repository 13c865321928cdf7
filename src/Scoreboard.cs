/*
 * Rebuilds the end-of-match scoreboard from Photon players' custom properties and picks the award
 * winners. refresh sorts players into red (team 1) and blue (team 2) lists and clears the old slot
 * objects. It then creates a Slot prefab for each player under that team's content panel and sizes
 * the panel to fit. The award getters scan the whole player list and read a missing kills or
 * deaths value as -1. The plain getters wrap the name in a team colour tag, while the
 * Player-suffixed ones return the bare name so it can be compared with the local player.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Scoreboard : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }

    public static void refresh()
    {
        // Six slots per team; players are packed from index 0 in player-list order, and players
        // with no team or another team value are left out.
        PhotonPlayer[] redPlayers = new PhotonPlayer[6];
        PhotonPlayer[] bluePlayers = new PhotonPlayer[6];
        int redCount = 0;
        int blueCount = 0;
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            PhotonPlayer p = PhotonNetwork.playerList[i];
            object o = 0;
            if (p.customProperties.TryGetValue("team", out o))
            {
                if ((int)o == 1)
                {
                    redPlayers[redCount] = p;
                    redCount++;
                }
                if ((int)o == 2)
                {
                    bluePlayers[blueCount] = p;
                    blueCount++;
                }
            }
        }

        // Unity defers Destroy to the end of the frame, so the old slots still exist alongside the
        // new ones until then.
        clearScoreboard();

        int sizeY = 1;
        GameObject slotContainer = GameObject.Find("RedTeam").transform.FindChild("Slots").FindChild("Content").gameObject;
        for (int i = 0; i < redPlayers.Length; i++)
        {
            if (redPlayers[i] == null)
                continue;

            PhotonPlayer p = redPlayers[i];
            Transform t = ((GameObject)Instantiate(Resources.Load("Slot"), new Vector3(0, -30 * i, 0), new Quaternion(0, 0, 0, 0))).transform;
            t.SetParent(slotContainer.transform, false);

            // A missing property is shown as -1, and a level of -1 is passed to getRankIcon
            // unchanged.
            object kills = -1;
            object deaths = -1;
            object level = -1;
            if (!p.customProperties.TryGetValue("kills", out kills))
                kills = -1;
            if (!p.customProperties.TryGetValue("deaths", out deaths))
                deaths = -1;
            if (!p.customProperties.TryGetValue("level", out level))
                level = -1;

            t.FindChild("Name").GetComponent<Text>().text = p.name;
            t.FindChild("Kills").GetComponent<Text>().text = "" + (int)kills;
            t.FindChild("Deaths").GetComponent<Text>().text = "" + (int)deaths;
            t.FindChild("Rank").GetComponent<Image>().sprite = Ranking.getRankIcon((int)level);
            // Rows are 30 units apart, starting 15 units down: row 0 sits at -15 and row 1 at -45.
            t.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -30 * i - 15, 0);

            // Ends as the last filled row's depth plus 7: three players (last i = 2) give 15 + 60
            // + 7 = 82, and an empty team keeps 1.
            sizeY = Mathf.Abs((-15 + (-30 * i))) + 7;
        }
        slotContainer.GetComponent<RectTransform>().sizeDelta = new Vector3(380, sizeY);
        slotContainer.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -sizeY, 0);
        sizeY = 1;
        // The blue team uses the same layout, with the height reset so red's value does not carry
        // over.
        slotContainer = GameObject.Find("BlueTeam").transform.FindChild("Slots").FindChild("Content").gameObject;
        for (int i = 0; i < bluePlayers.Length; i++)
        {
            if (bluePlayers[i] == null)
                continue;

            PhotonPlayer p = bluePlayers[i];
            Transform t = ((GameObject)Instantiate(Resources.Load("Slot"), new Vector3(0, -30 * i, 0), new Quaternion(0, 0, 0, 0))).transform;
            t.SetParent(slotContainer.transform, false);

            object kills = -1;
            object deaths = -1;
            object level = -1;
            if (!p.customProperties.TryGetValue("kills", out kills))
                kills = -1;
            if (!p.customProperties.TryGetValue("deaths", out deaths))
                deaths = -1;
            if (!p.customProperties.TryGetValue("level", out level))
                level = -1;

            t.FindChild("Name").GetComponent<Text>().text = p.name;
            t.FindChild("Kills").GetComponent<Text>().text = "" + (int)kills;
            t.FindChild("Deaths").GetComponent<Text>().text = "" + (int)deaths;
            t.FindChild("Rank").GetComponent<Image>().sprite = Ranking.getRankIcon((int)level);
            t.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -30 * i - 15, 0);

            sizeY = Mathf.Abs((-15 + (-30 * i))) + 7;
        }
        slotContainer.GetComponent<RectTransform>().sizeDelta = new Vector3(380, sizeY);
        slotContainer.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, -sizeY, 0);
    }

    public static String getMostKills()
    {
        int mostKills = -1;
        string finalName = string.Empty;
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            PhotonPlayer p = PhotonNetwork.playerList[i];

            object kills = -1;
            if (!p.customProperties.TryGetValue("kills", out kills))
                kills = -1;

            // Because the test is strictly greater-than, ties keep the earlier player, and a
            // player with no kills property (-1) never beats the starting -1.
            if ((int)kills > mostKills)
            {
                mostKills = (int)kills;
                finalName = p.name;
            }
        }

        // Any team other than 1 gets the blue colour tag, including the result for an empty name
        // when no player was picked.
        if (GameManager.getPlayerTeam(finalName) == 1)
            finalName = "<color=#FF1F1FFF>" + finalName + "</color>";
        else
            finalName = "<color=#0DAEFFFF>" + finalName + "</color>";

        return finalName;
    }

    public static String getMostDeaths()
    {
        int mostDeaths = -1;
        string finalName = string.Empty;
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            PhotonPlayer p = PhotonNetwork.playerList[i];

            object deaths = -1;
            if (!p.customProperties.TryGetValue("deaths", out deaths))
                deaths = -1;

            if ((int)deaths > mostDeaths)
            {
                mostDeaths = (int)deaths;
                finalName = p.name;
            }
        }

        if (GameManager.getPlayerTeam(finalName) == 1)
            finalName = "<color=#FF1F1FFF>" + finalName + "</color>";
        else
            finalName = "<color=#0DAEFFFF>" + finalName + "</color>";

        return finalName;
    }

    public static String getHighestKDR()
    {
        float best = -1;
        string finalName = string.Empty;
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            PhotonPlayer p = PhotonNetwork.playerList[i];

            object k = -1;
            if (!p.customProperties.TryGetValue("kills", out k))
                k = -1;
            object d = -1;
            if (!p.customProperties.TryGetValue("deaths", out d))
                d = -1;

            // Deaths are floored at 1 so zero deaths cannot divide by zero: 5 kills and 0 deaths
            // gives 5; 6 kills and 3 deaths gives 2. A player with neither property scores -1 and
            // is never picked.
            float KDR = (float)((int)k) / Mathf.Max((int)d, 1);

            if (KDR > best)
            {
                best = KDR;
                finalName = p.name;
            }
        }

        if (GameManager.getPlayerTeam(finalName) == 1)
            finalName = "<color=#FF1F1FFF>" + finalName + "</color>";
        else
            finalName = "<color=#0DAEFFFF>" + finalName + "</color>";

        return finalName;
    }

    /// <summary>
    /// Makes the same choice as getMostKills but returns the raw name, which endGame compares with
    /// the local player's name.
    /// </summary>
    public static String getMostKillsPlayer()
    {
        int mostKills = -1;
        string finalName = string.Empty;
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            PhotonPlayer p = PhotonNetwork.playerList[i];

            object kills = -1;
            if (!p.customProperties.TryGetValue("kills", out kills))
                kills = -1;

            if ((int)kills > mostKills)
            {
                mostKills = (int)kills;
                finalName = p.name;
            }
        }

        return finalName;
    }

    public static String getMostDeathsPlayer()
    {
        int mostDeaths = -1;
        string finalName = string.Empty;
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            PhotonPlayer p = PhotonNetwork.playerList[i];

            object deaths = -1;
            if (!p.customProperties.TryGetValue("deaths", out deaths))
                deaths = -1;

            if ((int)deaths > mostDeaths)
            {
                mostDeaths = (int)deaths;
                finalName = p.name;
            }
        }

        return finalName;
    }

    /// <summary>
    /// Makes the same choice as getHighestKDR but returns the raw name, for the same comparison in
    /// endGame.
    /// </summary>
    public static String getHighestKDRPlayer()
    {
        float best = -1;
        string finalName = string.Empty;
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            PhotonPlayer p = PhotonNetwork.playerList[i];

            object k = -1;
            if (!p.customProperties.TryGetValue("kills", out k))
                k = -1;
            object d = -1;
            if (!p.customProperties.TryGetValue("deaths", out d))
                d = -1;

            float KDR = (float)((int)k) / Mathf.Max((int)d, 1);

            if (KDR > best)
            {
                best = KDR;
                finalName = p.name;
            }
        }

        return finalName;
    }

    public static void clearScoreboard()
    {
        GameObject slotContainer = GameObject.Find("RedTeam").transform.FindChild("Slots").FindChild("Content").gameObject;
        // Children are only flagged for destruction and stay attached during this loop, so walking
        // them by index reaches all of them.
        for(int i = 0; i < slotContainer.transform.childCount; i++)
        {
            if(slotContainer.transform.GetChild(i) != null)
                Destroy(slotContainer.transform.GetChild(i).gameObject);
        }

        slotContainer = GameObject.Find("BlueTeam").transform.FindChild("Slots").FindChild("Content").gameObject;
        for (int i = 0; i < slotContainer.transform.childCount; i++)
        {
            if (slotContainer.transform.GetChild(i) != null)
                Destroy(slotContainer.transform.GetChild(i).gameObject);
        }
    }
}
