/*
 * Keeps a networked player's position, rotation, chest aim, footstep walk value, leg "walking"
 * flag and firing flag in step across clients, and handles the match RPCs. The owning client
 * writes six values on each serialize call. Other clients read them into cached fields, and
 * FixedUpdate eases the visible model toward those values, snapping to them on the first packet.
 * The RPC handlers change shared GameManager and game-shell state: map choice, chat, XP, name tags
 * and skins. The end-of-match handler also awards coins and XP and then saves them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class NetworkPlayer : Photon.MonoBehaviour {
    /// <summary>
    /// Latest values received from the owner; only clients that do not own this view use them.
    /// </summary>
    private Vector3 realPosition = Vector3.zero;
    private Quaternion realRotation = Quaternion.identity;
    private Quaternion bodyRotation = Quaternion.identity;
    private bool realWalking;
    private Transform body;
    private Animator legAnim;
    private WeaponControl weaponControl;
    private bool realIsFiring;
    private Footsteps footsteps;
    private float realWalk;
    private int realTexture;
    /// <summary>
    /// Stays false until the first received packet, which is applied directly instead of eased
    /// toward.
    /// </summary>
    private bool gotFirstUpdate;

    /// <summary>
    /// Words masked in incoming chat; sendMessage matches each one as a whole word, ignoring case.
    /// </summary>
    string[] censoredWords = new string[] { "fuck", "shit", "bitch", "cunt", "dick", "cock", "nigger", "motherfucker", "fucker", "fucking", "ass", "asshole" };

	void Start()
    {
        // Chest bone; its rotation carries the up/down aim and is synced separately from the root
        // rotation.
        body = this.transform.FindChild("Body").FindChild("Armature").FindChild("hips").FindChild("chest");
        bodyRotation = body.rotation;
        footsteps = GetComponent<Footsteps>();
        legAnim = GetComponent<Animator>();
        weaponControl = GetComponent<WeaponControl>();
    }

    void FixedUpdate()
    {
        if (!photonView.isMine)
        {
            // Each fixed step closes 10% of the remaining gap, so a 1 m offset shrinks to 0.9 m,
            // then 0.81 m, which smooths over the gaps between packets.
            transform.position = Vector3.Lerp(transform.position, this.realPosition, .1f);
            transform.rotation = Quaternion.Lerp(transform.rotation, this.realRotation, .1f);
            body.rotation = Quaternion.Lerp(body.rotation, this.bodyRotation, .1f);
            footsteps.walk = this.realWalk;
            legAnim.SetBool("walking", realWalking);
            weaponControl.isFiring = this.realIsFiring;
        }
        else
        {
            // The owner needs the chest only for sending, so it is looked up again if missing;
            // while it stays null, identity is sent instead.
            if (body == null)
            {
                body = this.transform.FindChild("Body").FindChild("Armature").FindChild("hips").FindChild("chest");
            }
        }
    }

    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // Writer and reader must handle the same six values in the same order and types; changing
        // one side without the other breaks the casts on receive.
        if (stream.isWriting)
        {
            stream.SendNext(this.transform.position);
            stream.SendNext(this.transform.rotation);
            // A placeholder is sent when the chest or footsteps are missing, so the value count
            // stays at six.
            if(body != null)
                stream.SendNext(body.rotation);
            else
                stream.SendNext(Quaternion.identity);
            if(footsteps != null)
                stream.SendNext(footsteps.walk);
            else
                stream.SendNext(0f);
            stream.SendNext(legAnim.GetBool("walking"));
            stream.SendNext(weaponControl.isFiring);
        }
        else
        {
            this.realPosition = (Vector3)stream.ReceiveNext();
            this.realRotation = (Quaternion)stream.ReceiveNext();
            this.bodyRotation = (Quaternion)stream.ReceiveNext();
            this.realWalk = (float)stream.ReceiveNext();
            this.realWalking = (bool)stream.ReceiveNext();
            this.realIsFiring = (bool)stream.ReceiveNext();

            // Snapping on the first packet stops a newly seen player from gliding across the map
            // from where its copy was created.
            if (gotFirstUpdate == false)
            {
                this.transform.position = this.realPosition;
                this.transform.rotation = this.realRotation;
                if(body != null)
                    body.rotation = this.bodyRotation;
                gotFirstUpdate = true;
            }
        }
    }

    [PunRPC]
    public void setTimeRemaining(float time)
    {
    }

    [PunRPC]
    public void setMap(string map, string name)
    {
        // Sent to everyone, but only the client whose player name matches acts on it; every map
        // object with a matching name is activated and made current.
        if (PhotonNetwork.playerName.Equals(name))
        {
            foreach (GameObject g in GameManager.instance.maps)
            {
                if (g.name.Equals(map))
                {
                    GameManager.instance.currentMap = g;
                    g.SetActive(true);
                }
            }

            GameManager.instance.nextMap = map;

            GameManager.readyToSpawn = true;
        }
    }

    [PunRPC]
    public void sendMessage(string message)
    {
        // The \b anchors leave a listed word unmasked when it is part of a longer word; each match
        // becomes exactly four asterisks, whatever its length.
        for (int i = 0; i < censoredWords.Length; i++)
        {
            message = Regex.Replace(message, "\\b" + censoredWords[i] + "\\b", "****", RegexOptions.IgnoreCase);
        }

        ChatManager.addMessage(message);
    }

    [PunRPC]
    public void addXP(int amount)
    {
        GameManager.gameShell.addXp(amount);
    }

    [PunRPC]
    public void setRoomName(string name)
    {
        GameManager.instance.roomName = name;
    }

    [PunRPC]
    public void setTeam(int team)
    {

    }

    [PunRPC]
    public void setNameTag(string name)
    {
        // Runs on every client: the tag shows the name only if the named player is on the local
        // player's team, and the Health team is set either way.
        Transform player = GameManager.getPlayerTransformByName(name);
        if (player != null)
        {
            int otherTeam = GameManager.getPlayerTeam(name);
            if (otherTeam == GameManager.gameShell.playerTeam)
                player.FindChild("Nametag").GetComponent<TextMesh>().text = name;
            else
                player.FindChild("Nametag").GetComponent<TextMesh>().text = string.Empty;

            player.GetComponent<Health>().team = otherTeam;
        }
    }

    [PunRPC]
    public void setSkin(string skin)
    {
        // The body texture is loaded from Resources under the skin name plus "Skin"; the child
        // indices below depend on the prefab's hierarchy order.
        transform.GetChild(0).GetChild(1).GetComponent<SkinnedMeshRenderer>().material.mainTexture = Resources.Load<Texture>(skin + "Skin");

        Transform head = transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(0);
        // Each attachment group is hidden first, then only the children named exactly like the
        // skin are shown, so switching skins leaves no old items visible.
        for (int i = 0; i < head.childCount; i++)
        {
            head.GetChild(i).gameObject.SetActive(false);
        }
        //search for the one to activat
        for (int i = 0; i < head.childCount; i++)
        {
            if (head.GetChild(i).name.Equals(skin))
            {
                head.GetChild(i).gameObject.SetActive(true);
            }
        }

        Transform hips = transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(1);
        for (int i = 0; i < hips.childCount; i++)
        {
            hips.GetChild(i).gameObject.SetActive(false);
        }
        //search for the one to activat
        for (int i = 0; i < hips.childCount; i++)
        {
            if (hips.GetChild(i).name.Equals(skin))
            {
                hips.GetChild(i).gameObject.SetActive(true);
            }
        }

        Transform hand = transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(4).GetChild(1);
        for (int i = 0; i < hand.childCount; i++)
        {
            hand.GetChild(i).gameObject.SetActive(false);
        }
        //search for the one to activat
        for (int i = 0; i < hand.childCount; i++)
        {
            if (hand.GetChild(i).name.Equals(skin))
            {
                hand.GetChild(i).gameObject.SetActive(true);
                if (photonView.isMine)
                {
                  hand.GetChild(i).gameObject.layer = 1;
                }
            }
        }
    }

    [PunRPC]
    public void endGame(int winner, string map)
    {
        // Closes the room to new joins, records the next map and the winner, stops the match, and
        // starts the new-game countdown from its configured wait.
        PhotonNetwork.room.open = false;
        GameManager.instance.nextMap = map;
        print("Next map is " + map);
        GameManager.gameShell.winningTeam = winner;
        GameManager.gameShell.inProgress = false;
        GameManager.gameShell.newGameTimer = GameManager.gameShell.newGameWait;

        GameManager.gameShell.scoreboard.SetActive(true);
        Scoreboard.refresh();

        GameManager.gameShell.gameOver.SetActive(true);
        // Winner code 1 is red and 3 is a tie; any other value is shown as a blue win.
        if (winner == 1)
            GameObject.Find("Winner").GetComponent<Text>().text = "<color=#FF1F1FFF>Red Team</color> wins!";
        else if (winner == 3)
            GameObject.Find("Winner").GetComponent<Text>().text = "Tie!";
        else
            GameObject.Find("Winner").GetComponent<Text>().text = "<color=#0DAEFFFF>Blue Team</color> wins!";
        GameObject.Find("Awards").GetComponent<Text>().text = "Most Kills - " + Scoreboard.getMostKills() + "\nMost Deaths - " + Scoreboard.getMostDeaths() + "\nHighest KDR - " + Scoreboard.getHighestKDR();

        PhotonView pv = GetComponent<PhotonView>();

        string goldExplainer = string.Empty;
        int goldAmount = 0;
        // Coins are 6 for a winner on the local team, 5 for a tie and 4 otherwise, plus 2 each for
        // most kills and highest KDR. A winner with most kills gets 6 + 2 = 8. Ties in kills or
        // KDR go to the earlier player in the player list.
        if (winner == GameManager.gameShell.playerTeam)
        {
            goldExplainer += "+6 Match Win\n";
            goldAmount += 6;
        }
        else if (winner == 3)
        {
            goldExplainer += "+5 Match Tie\n";
            goldAmount += 5;
        }
        else
        {
            goldExplainer += "+4 Match Bonus\n";
            goldAmount += 4;
        }

        if(PhotonNetwork.player.name == Scoreboard.getMostKillsPlayer())
        {
            goldExplainer += "+2 Most Kills\n";
            goldAmount += 2;
        }

        if(PhotonNetwork.player.name == Scoreboard.getHighestKDRPlayer())
        {
            goldExplainer += "+2 Highest KDR\n";
            goldAmount += 2;
        }

        Saving.incrementValue("coins", goldAmount);
        GameObject.Find("GoldEarned").GetComponent<Text>().text = goldExplainer;
        Util.getText("TotalGold").text = Saving.getValue("coins");
        

        string rankExplainer = string.Empty;
        // XP scales with the saved level at 5, 4 or 3 per level for a win, tie or other result, so
        // a win at level 10 gives 50. addXP is called locally here, not as an RPC.
        if (winner == GameManager.gameShell.playerTeam)
        {
            int level = int.Parse(Saving.getValue("level"));
            float baseXP = (5 * level);
            rankExplainer = "+" + baseXP + " Match Win";
            addXP(Mathf.RoundToInt(baseXP));
        }
        else if (winner == 3)
        {
            int level = int.Parse(Saving.getValue("level"));
            float baseXP = (4 * level);
            rankExplainer = "+" + baseXP + " Match Tie";
            addXP(Mathf.RoundToInt(baseXP));
        }
        else
        {
            int level = int.Parse(Saving.getValue("level"));
            float baseXP = (3 * level);
            rankExplainer = "+" + baseXP + " Match Bonus";
            addXP(Mathf.RoundToInt(baseXP));
        }

        GameObject.Find("RankEarned").GetComponent<Text>().text = rankExplainer;

        GameManager.gameShell.deathScreen.SetActive(false);
        GameManager.gameShell.dead = false;

        // The rank readout is built before tempXP is added to the saved XP. The bar width is
        // (tempXP + saved xp) / xpForNextLevel * 300, so 18 of 36 gives 150.
        GameObject.Find("RankIconGO").GetComponent<Image>().sprite = Ranking.getRankIcon(Saving.getValue("level"));
        GameObject.Find("RankProgressText").GetComponent<Text>().text = Ranking.xpToNextLevel(int.Parse(Saving.getValue("level")), GameManager.gameShell.tempXP) + "xp";
        int currentProgression = GameManager.gameShell.tempXP + int.Parse(Saving.getValue("xp"));
        GameObject.Find("RankProgress").GetComponent<RectTransform>().sizeDelta = new Vector3((float)currentProgression / Ranking.xpForNextLevel(int.Parse(Saving.getValue("level"))) * 300, 66);

        if (AdColony.IsV4VCAvailable(MyV4VC.instance.zoneId))
        {
            GameManager.gameShell.gameOver.transform.GetChild(1).GetChild(2).GetChild(1).gameObject.SetActive(true);
        }

        // tempXP is added to the saved total and reset to zero only after the UI has read it; then
        // everything is saved.
        GameManager.gameShell.refreshXP();
        Saving.incrementValue("xp", GameManager.gameShell.tempXP);
        GameManager.gameShell.tempXP = 0;

        Saving.saveGame();
    }
}
