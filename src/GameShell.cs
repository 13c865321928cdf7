/*
 * Abstract base for the game modes. Subclasses supply init, hasWon, tick, spawnPlayer, handleDeath
 * and handleRespawn. GameManager adds the TeamDeathmatch component and calls init before this
 * class's Start runs. Start finds the HUD objects, hides most of them, wires the buttons, reads
 * the player's team and spawns the player. Update reads the round start time from the room's
 * "start" property, counts down a 300-second round, ends it by score when time runs out, and
 * afterwards counts down to GameManager.instance.loadGame. XP and score-bar helpers combine Saving
 * values and players' Photon properties into HUD widths and labels.
 */
using UnityEngine;
using UnityEngine.UI;
using ExitGames.Client.Photon;

/// <summary>
/// GameShell provides a framework for all game modes, make sure to implement all abstract methods.
/// </summary>
public abstract class GameShell : MonoBehaviour
{
    public bool dead;
    public string name = string.Empty;
    public bool inProgress = true;

    /// <summary>
    /// Seconds left in the round. Once gameStart is known, Update recomputes it every frame as
    /// gameStart + 300 minus PhotonNetwork.time.
    /// </summary>
    public float timeRemaining = 300;
    private Text timeLeftLabel;
    /// <summary>
    /// Threshold for redrawing the clock label. The label is only rewritten when timeRemaining
    /// falls to or below this value, which then drops to timeRemaining - 1, so the text changes
    /// about once a second.
    /// </summary>
    public float lastTimeRemaining = 301;

    private Text nextRoundLabel;
    private GameObject interactiveHUD;
    public GameObject scoreboard;
    public GameObject scope;
    public GameObject crosshair;
    public GameObject deathScreen;
    public GameObject gameOver;
    public GameObject scopeBtn;
    public GameObject xpPopupObj;
    public Text respawnTime;
    public Text xpPopUp;
    public Text pickupText;
    public Text xpText;
    public Image rankIcon;
    public Image rankBar;
    public Text testText;
    private GameObject redTeamScore;
    private GameObject blueTeamScore;

    public Transform localPlayer;
    public Transform localCamera;
    public Transform idleCamera;
    /// <summary>
    /// Stays -1 until Start reads the "team" property. 1 is red and any other value is treated as
    /// blue.
    /// </summary>
    public int playerTeam = -1;
    /// <summary>
    /// The master adds itself here in Start, and GameManager decrements these counts when a player
    /// leaves.
    /// </summary>
    public int redTeam;
    public int blueTeam;
    public int redTeamPoints;
    public int blueTeamPoints;
    /// <summary>
    /// Kill total at which the master ends the round, and the full-width reference for the score
    /// bars.
    /// </summary>
    public int pointsToWin;
    public int winningTeam = -1;

    public float respawnWait;
    public float respawnTimer;
    public float newGameWait = 15;
    public float newGameTimer = 15;
    /// <summary>
    /// XP earned this session but not yet stored. refreshXP adds it to the saved xp, and
    /// GameManager writes it to Saving on disconnect.
    /// </summary>
    public int tempXP;
    /// <summary>
    /// PhotonNetwork.time at which the round began, taken from the room's "start" property. 0 means
    /// not yet known, and Update keeps polling until it is set.
    /// </summary>
    public double gameStart;

    #region Abstract methods (all should be implemented by subclasses).
    /// <summary>
    /// Called when this gameshell is set as the current game mode.
    /// Initializes objects and the game's data.
    /// </summary>
    public abstract void init();

    /// <summary>
    /// Tests if the game has ended.
    /// </summary>
    /// <returns></returns>
    public abstract bool hasWon();

    /// <summary>
    /// Handles game updates.
    /// </summary>
    public abstract void tick();

    /// <summary>
    /// Spawns the player into the game.
    /// </summary>
    public abstract void spawnPlayer();

    /// <summary>
    /// Handle what happens when the given player dies and who killed them.
    /// </summary>
    /// <param name="player"></param>
    /// <param name="killer"></param>
    public abstract void handleDeath(Transform player, string killer);

    /// <summary>
    /// Runs when RespawnBtn2 is clicked; the listener is added in Start.
    /// </summary>
    public abstract void handleRespawn();
    #endregion

    /// <summary>
    /// Sets initial settings and variables.
    /// </summary>
    void Start()
    {
        // Clears every listener on each active Button, including any set in the editor, so only
        // the listeners added below remain.
        foreach (Button b in FindObjectsOfType<Button>())
        {
            b.onClick.RemoveAllListeners();
        }
        timeLeftLabel = GameObject.Find("TimeLeft").GetComponent<Text>();
        interactiveHUD = GameObject.Find("Interactive");
        redTeamScore = GameObject.Find("RedTeamScore");
        blueTeamScore = GameObject.Find("BlueTeamScore");
        xpPopUp = GameObject.Find("XPPopUp").GetComponent<Text>();
        xpPopupObj = GameObject.Find("XPPopUp");
        pickupText = GameObject.Find("Pickup").GetComponent<Text>();
        tempXP = 0;
        nextRoundLabel = GameObject.Find("NextRound").GetComponent<Text>();
        // GameObject.Find only finds active objects, so each panel is looked up first and hidden
        // afterwards; swapping the order would make later lookups return null.
        gameOver = GameObject.Find("GameOver");
        gameOver.SetActive(false);
        scoreboard = GameObject.Find("Scoreboard");
        scoreboard.SetActive(false);

        // The children of RankStuff are read by index: 0 is the bar, 1 the xp text and 2 the icon.
        // Reordering them in the scene breaks these lookups.
        xpText = GameObject.Find("RankStuff").transform.GetChild(1).GetComponent<Text>();
        rankIcon = GameObject.Find("RankStuff").transform.GetChild(2).GetComponent<Image>();
        rankBar = GameObject.Find("RankStuff").transform.GetChild(0).GetComponent<Image>();

        GameObject.Find("RespawnBtn2").GetComponent<Button>().onClick.AddListener(() => { this.handleRespawn(); });

        // Defaults sensitivity to 0.5 on first run. GameManager.saveSettings later writes the
        // slider value back and sets TouchControl sensitivity to twice that value.
        if (!PlayerPrefs.HasKey("sensitivity"))
        {
            PlayerPrefs.SetFloat("sensitivity", 0.5f);
        }
        GameObject.Find("Sensitivity").GetComponent<Scrollbar>().value = PlayerPrefs.GetFloat("sensitivity");
        // Hidden only after the slider is set, because saveSettings finds "Sensitivity" by name
        // and that lookup needs the menu shown.
        GameObject.Find("SettingsMenu").SetActive(false);

        GameObject.Find("Menu").SetActive(false);

        deathScreen = GameObject.Find("DeathScreen");
        // The respawn countdown text is child 0 of child 1 of DeathScreen.
        respawnTime = deathScreen.transform.GetChild(1).GetChild(0).GetComponent<Text>();
        deathScreen.SetActive(false);

        scope = GameObject.Find("Scope");
        scope.SetActive(false);

        crosshair = GameObject.Find("Crosshair");

        // Toggles the scoreboard. When the round is over (inProgress false), a click always opens
        // and refreshes it rather than closing it.
        GameObject.Find("ScoreBtn").GetComponent<Button>().onClick.AddListener(() => {
            if (scoreboard.activeSelf && inProgress)
            {
                scoreboard.SetActive(false);
            }
            else
            {
                scoreboard.SetActive(true);
                Scoreboard.refresh();
            }
        });

        // Broadcasts "<name> text" to every client through the local player's view, clears the
        // input and hides its parent window.
        GameObject.Find("SendBtn").GetComponent<Button>().onClick.AddListener(() => {
            localPlayer.GetComponent<PhotonView>().RPC("sendMessage", PhotonTargets.All, "<" + PhotonNetwork.playerName + "> " + GameObject.Find("ChatInput").GetComponent<InputField>().text);
            GameObject.Find("ChatInput").GetComponent<InputField>().text = string.Empty;
            GameObject.Find("ChatInput").transform.parent.gameObject.SetActive(false);
        });
        // The send handler finds ChatInput by name at click time, so it only works while this
        // window is shown.
        GameObject.Find("SendWindow").SetActive(false);

        scopeBtn = GameObject.Find("ScopeBtn");
        scopeBtn.GetComponent<Button>().onClick.AddListener(() => { localPlayer.GetComponent<WeaponControl>().scope(); });
        scopeBtn.SetActive(false);

        // Swaps the weapon in the current slot for the gun on the ground. It first drops the held
        // gun as a networked object, then rebuilds the two-slot arrays and applies the ground
        // gun's ammo.
        GameObject.Find("Pickup").GetComponent<Button>().onClick.AddListener(() => {
            if (localPlayer != null)
            {
                WeaponControl weap = localPlayer.GetComponent<WeaponControl>();
                if (weap.nearWeapon && weap.groundWeapon != null)
                {
                    // The prefab name comes from the weapon name with spaces made underscores plus
                    // "_obj", e.g. "Big Gun" becomes "Big_Gun_obj".
                    GameObject old = PhotonNetwork.Instantiate(weap.currentWeaponName.Replace(" ", "_") + "_obj", weap.currentWeapon.transform.position,
                    weap.currentWeapon.transform.rotation, 0);
                    // Sent buffered, so players who join later also see the dropped gun with its
                    // ammo, clip and skin.
                    old.GetComponent<PhotonView>().RPC("drop", PhotonTargets.AllBuffered, weap.currentWeapon.ammo, weap.currentWeapon.clipAmmo, weap.skins[weap.weaponIndex]);
                    Transform pickup = weap.groundWeapon;
                    // Reverses the naming. "Big_Gun_obj(Clone)" becomes "Big Gun obj(Clone)", then
                    // "Big Gun (Clone)", then "Big Gun ", and TrimEnd leaves "Big Gun".
                    string nextWeapon = weap.groundWeapon.name.Replace("_", " ").Replace("obj", string.Empty).Replace("(Clone)", string.Empty).TrimEnd();
                    string nextSkin = weap.groundWeapon.GetComponent<DroppedGun>().skin;
                    string[] newWeaps;
                    string[] newSkins;

                    // Ammo is read from the DroppedGun before groundWeapon is cleared below.
                    int newAmmo = weap.groundWeapon.GetComponent<DroppedGun>().ammo;
                    int newClipAmmo = weap.groundWeapon.GetComponent<DroppedGun>().clipAmmo;
                    // There are only two slots. Index 0 replaces the first and any other index
                    // replaces the second, keeping the other slot's weapon and skin.
                    if (weap.weaponIndex == 0)
                    {
                        newWeaps = new string[] { nextWeapon, weap.weapons[1] };
                        newSkins = new string[] { nextSkin, weap.skins[1] };
                    }
                    else
                    {
                        newWeaps = new string[] { weap.weapons[0], nextWeapon };
                        newSkins = new string[] { weap.skins[0], nextSkin };
                    }
                    localPlayer.GetComponent<PhotonView>().RPC("setWeapons", PhotonTargets.All, newWeaps, newSkins, weap.weaponIndex);
                    // Asks the pickup's owner to remove it, and hides it locally at once so it
                    // cannot be picked up twice in the meantime.
                    pickup.GetComponent<PhotonView>().RPC("remove", pickup.GetComponent<PhotonView>().owner);
                    pickup.gameObject.SetActive(false);
                    weap.nearWeapon = false;
                    weap.groundWeapon = null;
                    // The ground gun's ammo is applied after setWeapons, once getWeapon can find
                    // the new weapon by name.
                    weap.getWeapon(nextWeapon).ammo = newAmmo;
                    weap.getWeapon(nextWeapon).clipAmmo = newClipAmmo;
                    weap.updateSlots();
                }
            }
        });
        pickupText.gameObject.SetActive(false);

        GameObject.Find("Slot1").GetComponent<Button>().onClick.AddListener(() => {
            if (localPlayer != null)
            {
                //Send the id for the weapon in slot 1 to switch to it
                localPlayer.GetComponent<PhotonView>().RPC("switchWeapon", PhotonTargets.All, 0);
            }
        });

        GameObject.Find("Slot2").GetComponent<Button>().onClick.AddListener(() => {
            if (localPlayer != null)
            {
                localPlayer.GetComponent<PhotonView>().RPC("switchWeapon", PhotonTargets.All, 1);
            }
        });

        // The master starts the clock at a full 300 seconds and counts itself on the red team.
        if (PhotonNetwork.isMasterClient)
        {
            timeRemaining = 300;
            redTeam++;
        }
        // Sets the threshold one second below, so the first Update with a known start time redraws
        // the label.
        lastTimeRemaining = timeRemaining - 1;
        updateScoreBars();

        // Highlights the local team's score text in yellow. A team of 1 marks red and any other
        // value marks blue.
        object obj;
        if (PhotonNetwork.player.customProperties.TryGetValue("team", out obj))
        {
            if ((int)obj == 1)
            {
                redTeamScore.transform.GetChild(1).GetComponent<Text>().color = Color.yellow;
            }
            else
            {
                blueTeamScore.transform.GetChild(1).GetComponent<Text>().color = Color.yellow;
            }
            playerTeam = (int)obj;
        }



        refreshXP();

        spawnPlayer();

        // "start" holds a double PhotonNetwork.time. If it is absent, gameStart stays 0; the
        // master then writes the current time, and Update keeps polling until the property
        // arrives.
        object o = -1;

        if(PhotonNetwork.room.customProperties.TryGetValue("start", out o))
        {
            gameStart = (double)o;
            print("time set to " + gameStart);
        }
        else
        {
            print("could not load time: " + o);
        }

        if(gameStart == 0 && PhotonNetwork.isMasterClient)
        {
            Hashtable customProperties = PhotonNetwork.room.customProperties;
            customProperties["start"] = PhotonNetwork.time;
            PhotonNetwork.room.SetCustomProperties(customProperties);
            print("fallback set time");
        }
    }

    /// <summary>
    /// Handles gamemode updates and calls tick() to update game-specific updates.
    /// </summary>
    void Update()
    {
        if (inProgress)
        {
            // A win only clears inProgress; the clock code below still runs in this frame.
            if (this.hasWon())
            {
                inProgress = false;
            }
            else
            {
                tick();
            }

            // While the start time is unknown, Update polls for it and returns before the clock
            // and end-of-time checks.
            if (gameStart == 0)
            {
                object o = -1;

                if (PhotonNetwork.room.customProperties.TryGetValue("start", out o))
                {
                    gameStart = (double)o;
                    print("time set to " + gameStart);
                }
                else
                {
                    print("could not load time: " + o);
                }

                if (gameStart == 0 && PhotonNetwork.isMasterClient)
                {
                    Hashtable customProperties = PhotonNetwork.room.customProperties;
                    customProperties["start"] = PhotonNetwork.time;
                    PhotonNetwork.room.SetCustomProperties(customProperties);
                    print("fallback set time");
                }
                return;
            }
            // Example: gameStart 1000 and network time 1120.5 give 179.5. Floor(179.5/60) is 2 and
            // 179 % 60 is 59, so the label shows "02:59".
            timeRemaining = (float)gameStart + 300 - (float)PhotonNetwork.time;

            if (timeRemaining > 0)
            {
                if (timeRemaining <= lastTimeRemaining)
                {
                    float remainingMinutes = Mathf.Floor(timeRemaining / 60.0f);
                    float remainingSeconds = (int)timeRemaining % 60;

                    timeLeftLabel.text = remainingMinutes.ToString("00") + ":" + remainingSeconds.ToString("00");

                    lastTimeRemaining = timeRemaining - 1;
                }

            }
            else if (redTeamPoints == blueTeamPoints)
            {
                localPlayer.GetComponent<NetworkPlayer>().endGame(3, MenuHandler.map);
            }
            else if (redTeamPoints > blueTeamPoints)
            {
                localPlayer.GetComponent<NetworkPlayer>().endGame(1, MenuHandler.map);
            }
            else
            {
                localPlayer.GetComponent<NetworkPlayer>().endGame(2, MenuHandler.map);
            }
        }
        else
        {
            // After a match the next round is counted down on the NextRound label, then started.
            newGameTimer -= Time.deltaTime;
            // CeilToInt rounds up the remaining time, so 14.2 seconds shows as "15s".
            nextRoundLabel.text = "Next round in " + Mathf.CeilToInt(newGameTimer) + "s";
            if (newGameTimer <= 0)
            {
                GameManager.instance.loadGame();
            }
        }
    }

    public double getTimeRemaining()
    {
        // Uses the same formula as Update but in double precision, reading the room property
        // directly.
        object o = -1;
        PhotonNetwork.room.customProperties.TryGetValue("start", out o);
        return ((double)o + 300) - PhotonNetwork.time;
    }

    /// <summary>
    /// Refreshes the xp and rank bars.
    /// </summary>
    public void refreshXP()
    {
        // In dev mode the XP HUD is left as it is and Saving is not touched.
        if (GameManager.instance.devMode)
        {
            return;
        }
        // Total XP is the session XP plus the saved xp.
        int userXp = tempXP + int.Parse(Saving.getValue("xp"));

        int xpToNextLevel = Ranking.xpToNextLevel(int.Parse(Saving.getValue("level")), userXp);

        print("xp to level: " + xpToNextLevel);
        print("xp FOR lvl: " + Ranking.xpForLevel(int.Parse(Saving.getValue("level")) + 1));
        // On a level-up, both the session XP and the saved xp are reset to 0, so XP past the
        // threshold does not carry into the new level. The game is saved at once and the rank
        // popup plays.
        if (xpToNextLevel <= 0)
        {
            tempXP = 0;
            Saving.incrementValue("level", 1);
            Saving.setValue("xp", "0");
            userXp = tempXP + int.Parse(Saving.getValue("xp"));

            Saving.saveGame();

            xpToNextLevel = Ranking.xpToNextLevel(int.Parse(Saving.getValue("level")), userXp);

            GameObject rankProm = GameObject.Find("RankPopup");
            rankProm.GetComponent<Animator>().SetTrigger("show");
            rankProm.GetComponent<AudioSource>().Play();
            rankProm.transform.GetChild(0).GetComponent<Image>().sprite = Ranking.getRankIcon(Saving.getValue("level"));
        }

        xpText.text = xpToNextLevel + "xp";
        rankIcon.sprite = Ranking.getRankIcon(Saving.getValue("level"));
        // Bar width is userXp / xpForNextLevel(level) × 119.85 at a height of 34; e.g. 50 of 200
        // gives about 29.96.
        rankBar.GetComponent<RectTransform>().sizeDelta = new Vector3(userXp / (float)Ranking.xpForNextLevel(int.Parse(Saving.getValue("level"))) * 119.85f, 34);
    }

    /// <summary>
    /// Adds the given xp to the xp gained for the user.
    /// </summary>
    /// <param name="xp"></param>
    public void addXp(int xp)
    {
        // Shows "+xp", adds it to the session total and calls refreshXP, which may trigger a
        // level-up.
        xpPopUp.text = "+" + xp;
        xpPopupObj.GetComponent<Animator>().SetTrigger("show");
        tempXP += xp;
        refreshXP();
    }

    /// <summary>
    /// Updates the bars that show each team's kills (points to win game).
    /// </summary>
    public void updateScoreBars()
    {
        // Totals are rebuilt from scratch on each call by summing every player's "kills" by team.
        // Players without a "team" are skipped, and a missing "kills" counts as 0.
        redTeamPoints = 0;
        blueTeamPoints = 0;

        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            PhotonPlayer player = PhotonNetwork.playerList[i];
            object teamObj = 0;
            object kills = 0;

            if (player.customProperties.TryGetValue("team", out teamObj))
            {
                if ((int)teamObj == 1)
                {
                    if (!player.customProperties.TryGetValue("kills", out kills))
                        kills = 0;
                    redTeamPoints += (int)kills;
                }
                else
                {
                    if (!player.customProperties.TryGetValue("kills", out kills))
                        kills = 0;
                    blueTeamPoints += (int)kills;
                }
            }
        }
        blueTeamScore.transform.GetChild(1).GetComponent<Text>().text = blueTeamPoints + " Points";
        redTeamScore.transform.GetChild(1).GetComponent<Text>().text = redTeamPoints + " Points";
        // Bar width is points / pointsToWin × 150; e.g. 10 of 50 gives 30.
        blueTeamScore.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta =
            new Vector3((float)blueTeamPoints / pointsToWin * 150, 36.4f);
        redTeamScore.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta =
            new Vector3((float)redTeamPoints / pointsToWin * 150, 36.4f);
        // Only the master ends the round early, and only once timeRemaining is below 280, at least
        // 20 seconds in. Red is checked first, so if both teams have reached pointsToWin, red
        // wins.
        if (PhotonNetwork.isMasterClient && timeRemaining < 280)
        {
            if (redTeamPoints >= pointsToWin)
            {
                localPlayer.GetComponent<PhotonView>().RPC("endGame", PhotonTargets.AllBuffered, 1, MenuHandler.map);
            }
            else if (blueTeamPoints >= pointsToWin)
            {
                localPlayer.GetComponent<PhotonView>().RPC("endGame", PhotonTargets.AllBuffered, 2, MenuHandler.map);
            }
        }
    }

    /// <summary>
    /// Resets both team score bars to zero points.
    /// </summary>
    public void resetScoreBars()
    {
        // Zeroes the bars without reading player properties. GameManager.loadGame calls it after
        // resetting the local player's kills.
        redTeamPoints = 0;
        blueTeamPoints = 0;
        blueTeamScore.transform.GetChild(1).GetComponent<Text>().text = blueTeamPoints + " Points";
        redTeamScore.transform.GetChild(1).GetComponent<Text>().text = redTeamPoints + " Points";
        blueTeamScore.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector3((float)blueTeamPoints / pointsToWin * 150, 36.4f);
        redTeamScore.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector3((float)redTeamPoints / pointsToWin * 150, 36.4f);
    }

    /// <summary>
    /// Gets a random in-game spawn position in the current map.
    /// </summary>
    /// <returns></returns>
    public Vector3 getRandomSpawn()
    {
        GameObject[] spawns = GameObject.FindGameObjectsWithTag("Spawn");
        // Picks one active "Spawn"-tagged object at random, since Range's upper bound is
        // exclusive. If none is found, indexing the empty array throws.
        GameObject spawnPoint = spawns[UnityEngine.Random.Range(0, spawns.Length)];

        return spawnPoint.transform.position;
    }
}
