/*
 * End-to-end tests drive the game through a scripted Play session and then check what happens.
 * Each test starts from Play.Profile or a new Play, feeds text commands to Play.Do (taps, waits in
 * seconds, simulated remote players joining, moving, hitting or chatting) and asserts on the text
 * Do returns (screen dumps and sent RPC lines) and on live objects reached through GameManager,
 * PhotonNetwork and GameObject.Find. Match and Armed build the shared starting states, and Me
 * reads the local avatar anew on each use. Commands inside one Do run in order, so a screen dump
 * sees the effects of every command before it.
 */
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests
{
    /// <summary>
    /// Looked up on every access, so it is null while the player is dead and a different transform
    /// after a respawn; tests that need the old avatar keep their own reference.
    /// </summary>
    static Transform Me { get { return GameManager.gameShell.localPlayer; } }

    /// <summary>Alice's profile, then the Office map: the match starts on the last frame of these commands.</summary>
    static Play Match()
    {
        Play p = Play.Profile();
        p.Do("tap Play", "tap Office", "wait 0.06");
        return p;
    }

    [Fact]
    public void M5_G1_FindingAGameStartsTheMatchOnThatMap()
    {
        Play p = Play.Profile();
        // The first dump is taken right after the map tap, while the FindGame panel still shows;
        // the later 0.2-second wait lets the match start.
        Assert.Contains("panels: FindGame", p.Do("tap Play", "tap Little Town", "screen"));
        string screen = p.Do("wait 0.2", "screen");
        Assert.Equal("Little Town", GameManager.instance.currentMap.name);
        Assert.True(GameManager.instance.currentMap.activeSelf);
        Hashtable me = PhotonNetwork.player.customProperties;
        // A fresh player's properties, in this order: team 1, no kills, no deaths, level 1.
        Assert.Equal(new object[] { 1, 0, 0, 1 }, new[] { me["team"], me["kills"], me["deaths"], me["level"] });
        Assert.Equal("Little Town", PhotonNetwork.room.customProperties["map"]);
        // The room stores its start time as a double; G16 compares this value with
        // gameShell.gameStart after a rejoin.
        Assert.IsType<double>(PhotonNetwork.room.customProperties["start"]);
        Assert.Equal(Color.yellow, GameObject.Find("RedPoints").GetComponent<Text>().color);
        // XP: 36xp is what remains to the next rank, not a total; G13 and G14 count down from this
        // 36.
        foreach (string shown in new[] { "RedPoints: 0 Points", "BluePoints: 0 Points", "XP: 36xp", "Rank image: green-01", "Nametag over Alice: Alice",
            "Slot1Ammo: 30/90", "Slot1Name: FNSCAR", "Slot2Ammo: 12/36", "Slot2Name: Glock" })
        {
            Assert.Contains(shown, screen);
        }
        Assert.Equal(GameManager.instance.currentMap.transform.Find("Spawn").position, Me.position);
        // The profile wears the Private hat and the Anarchist hat stays hidden; dev mode in G20
        // shows the reverse.
        Assert.True(Me.Find("Body/Armature/hips/chest/Hats/Private").gameObject.activeSelf);
        Assert.False(Me.Find("Body/Armature/hips/chest/Hats/Anarchist").gameObject.activeSelf);
        WeaponControl weapons = Me.GetComponent<WeaponControl>();
        // Index 0 is slot 1, the FNSCAR, which must be the active automatic weapon.
        Assert.Equal(0, weapons.weaponIndex);
        Assert.True(weapons.currentWeapon is AutomaticWeapon && weapons.currentWeapon.gameObject.activeSelf);
    }

    static T Find<T>(string name) { return GameObject.Find(name).GetComponent<T>(); }

    /// <summary>In a match, with Bob's dropped weapon picked up into slot 1; Bob stands just ahead.</summary>
    static Play Armed(string weapon)
    {
        Play p = Match();
        // Bob joins team 2 holding the named weapon and a Glock and then drops his gun. The
        // joystick pushed straight up walks Alice toward it for 0.8 seconds, and after she stops
        // she taps Pickup, so slot 1 holds Bob's gun.
        p.Do("join Bob 2 " + weapon + " Glock", "drop Bob", "drag Joystick 0 100", "wait 0.8", "release Joystick", "wait 0.1", "tap Pickup", "wait 1");
        return p;
    }

    [Fact]
    public void G2_TheClockRunsFiveMinutesThenTheMatchEndsOnPoints()
    {
        Play p = Match();
        // One second in, the clock reads 04:59, so it counts down from 5:00.
        Assert.Contains("TimeLeft: 04:59", p.Do("wait 1", "screen"));
        Assert.Contains("TimeLeft: 03:59", p.Do("wait 60", "screen"));
        // 1 + 60 + 239 = 300 seconds, the full five minutes; with nobody scoring, the result is a
        // tie.
        string screen = p.Do("wait 239", "screen");
        Assert.Contains("Winner: Tie!", screen);
        Assert.Contains("GoldEarned: +5 Match Tie\n+2 Most Kills", screen);
        Assert.Contains("RankEarned: +4 Match Tie", screen);

        p = Match();
        // Alice, on team 1 (red), is given 3 kills before Bob kills her once; she respawns after 5
        // seconds so that the clock can run out with red ahead.
        p.Do("score Alice 3 0", "join Bob 2", "hit Bob 100", "wait 5", "tap RespawnBtn2");
        screen = p.Do("wait 300", "screen");
        Assert.Contains("Winner: <color=#FF1F1FFF>Red Team</color> wins!", screen);
        Assert.Contains("GoldEarned: +6 Match Win", screen);
    }

    [Fact]
    public void G3_TheAutomaticFiresWhileHeldAndDamageGoesToTheTargetsOwner()
    {
        Play p = Match();
        string sent = p.Do("join Bob 2", "press FireBtn", "wait 0.5");
        // While fire is held, the crosshair spread factor climbs above 10.
        Assert.True(GameManager.crosshair.factor > 10);
        sent += p.Do("wait 0.5", "release FireBtn", "wait 0.5");
        // Holding fire for about a second spends 11 of the 30 rounds in the clip.
        Assert.Equal(19, Me.GetComponent<WeaponControl>().currentWeapon.clipAmmo);
        // Only 3 of those 11 shots reach Bob, and each one sends 25 damage, with Alice named as
        // the source.
        Assert.Equal(3, Play.Count(sent, ", Alice) -> Bob"));
        Assert.Contains("RPC takeDamage(25, Alice) -> Bob", sent);

        // Carl joins team 1, Alice's own team: shooting him sends no damage RPC and posts a chat
        // warning instead.
        string chat = p.Do("leave Bob", "join Carl 1", "wait 1", "press FireBtn", "wait 0.1", "release FireBtn", "screen");
        Assert.Contains("ChatLine0: You cannot shoot teammates.", chat);
        Assert.DoesNotContain("takeDamage", chat);
    }

    [Fact]
    public void G3_TheSemiAutomaticFiresOnceAPressAndAnEmptyClipReloadsOrTurnsRed()
    {
        Play p = Match();
        // The Glock in Slot2 has a 12-round clip. Holding fire for a full second still gives only
        // one shot and the second press gives another, leaving 10.
        p.Do("tap Slot2", "wait 1", "press FireBtn", "wait 1", "release FireBtn", "press FireBtn", "release FireBtn");
        Weapon glock = Me.GetComponent<WeaponControl>().currentWeapon;
        Assert.Equal(10, glock.clipAmmo);
        // An empty clip makes the next press reload instead of firing: 12 rounds move from the 36
        // in reserve, leaving 12/24.
        glock.clipAmmo = 0;
        p.Do("wait 0.5", "press FireBtn", "release FireBtn");
        Assert.Equal(new[] { 12, 24 }, new[] { glock.clipAmmo, glock.ammo });
        // With 1 round and no reserve, the shot empties the clip and nothing is left to reload, so
        // the Slot2 ammo text turns red.
        glock.clipAmmo = 1;
        glock.ammo = 0;
        p.Do("wait 2", "press FireBtn", "release FireBtn");
        Assert.Equal(Color.red, Find<Text>("Slot2Ammo").color);
    }

    [Fact]
    public void G3_TheSniperAndBothShotgunsHitWithTheirDamage()
    {
        // Damage per hit: Barrett 90, Remington 60, AA12 40. The AA12 is held for 0.1 seconds,
        // while the other two fire on a bare press and release.
        Assert.Contains("RPC takeDamage(90, Alice) -> Bob", Armed("Barrett").Do("press FireBtn", "release FireBtn"));
        Assert.Contains("RPC takeDamage(60, Alice) -> Bob", Armed("Remington").Do("press FireBtn", "release FireBtn"));
        Assert.Contains("RPC takeDamage(40, Alice) -> Bob", Armed("AA12").Do("press FireBtn", "wait 0.1", "release FireBtn"));
    }

    [Fact]
    public void G3_ShotgunPelletsDamageEachEnemyTheyHit()
    {
        foreach (string shotgun in new[] { "AA12", "Remington" })
        {
            Play p = Armed(shotgun);
            // Bob and Carl stand at x = -10, 1.4 units apart in z on either side of the aim line,
            // so a single shot can hit both only through the spread of its pellets.
            string shot = p.Do("join Carl 2", "move Bob -10 0 -0.7", "move Carl -10 0 0.7", "wait 0.5", "press FireBtn", "release FireBtn");
            Assert.Matches(@"takeDamage\(\d+, Alice\) -> Carl", shot);
            Assert.Matches(@"takeDamage\(\d+, Alice\) -> Bob", shot);
        }
    }

    [Fact]
    public void G4_TappingTheActiveSlotReloads()
    {
        Play p = Match();
        Weapon scar = Me.GetComponent<WeaponControl>().currentWeapon;
        p.Do("press FireBtn", "wait 0.4", "release FireBtn", "wait 0.2");
        // fired is the number of rounds spent from the full 30-round clip.
        int fired = 30 - scar.clipAmmo;
        // The first tap on the active slot reloads. The second tap, 2.1 seconds later with the
        // clip full, must not start another reload: the count of reload triggers below stays at
        // two.
        p.Do("tap Slot1", "wait 2.1", "tap Slot1");
        Assert.Equal(new[] { 30, 90 - fired }, new[] { scar.clipAmmo, scar.ammo });
        // A clip of 10 with 5 in reserve can take only 5 more rounds, so the reload ends at 15/0.
        scar.clipAmmo = 10;
        scar.ammo = 5;
        p.Do("tap Slot1", "wait 2.1", "tap Slot1");
        Assert.Equal(new[] { 15, 0 }, new[] { scar.clipAmmo, scar.ammo });
        Assert.Equal(2, Me.GetComponent<Animator>().triggers.FindAll(t => t == "reload").Count);

        Play q = Armed("Remington");
        Weapon shotgun = Me.GetComponent<WeaponControl>().currentWeapon;
        q.Do("press FireBtn", "release FireBtn", "wait 1", "press FireBtn", "release FireBtn", "wait 1", "tap Slot1");
        // The shotgun loads one shell at a time from its reserve; the total of 28 stays the same
        // as 5/23 becomes 6/22 two seconds later.
        Assert.Equal(new[] { 5, 23 }, new[] { shotgun.clipAmmo, shotgun.ammo });
        q.Do("wait 2");
        Assert.Equal(new[] { 6, 22 }, new[] { shotgun.clipAmmo, shotgun.ammo });
    }

    [Fact]
    public void G5_SwitchingPutsTheOtherWeaponInHandAfterHalfASecond()
    {
        Play p = Match();
        WeaponControl w = Me.GetComponent<WeaponControl>();
        p.Do("tap Slot2", "wait 0.4");
        // 0.4 seconds after the switch, the weapon in currentWeapon is still hidden; by 0.6
        // seconds the Glock is shown and the FNSCAR is hidden.
        Assert.False(w.currentWeapon.gameObject.activeSelf);
        p.Do("wait 0.2");
        Assert.True(w.currentWeapon is SemiAutomaticWeapon && w.currentWeapon.gameObject.activeSelf);
        Assert.False(w.getWeapon("FNSCAR").gameObject.activeSelf);
        // The active slot is tinted yellow and the other grey, both at 0.4 alpha; ScopeBtn exists
        // only for the sniper.
        Assert.Equal(new Color(1f, 0.92f, 0f, 0.4f), Find<Image>("Slot2").color);
        Assert.Equal(new Color(0.8f, 0.8f, 0.8f, 0.4f), Find<Image>("Slot1").color);
        Assert.Null(GameObject.Find("ScopeBtn"));
    }

    [Fact]
    public void G6_ADroppedWeaponIsPickedUpWithItsAmmoAndTheOldOneLiesThere()
    {
        Play p = Match();
        string screen = p.Do("join Bob 2 Barrett Glock", "drop Bob", "drag Joystick 0 100", "wait 0.8", "release Joystick", "wait 0.1", "screen");
        Assert.Contains("Pickup: Pickup Barrett", screen);
        DroppedGun drop = Find<DroppedGun>("Barrett_obj(Clone)");
        // Changing the dropped gun's counts before pickup shows that the slot takes the dropped
        // gun's own ammo, shown as clip/reserve 3/7.
        drop.ammo = 7;
        drop.clipAmmo = 3;
        string sent = p.Do("tap Pickup", "wait 1", "screen");
        Assert.Contains("Slot1Ammo: 3/7", sent);
        Assert.Contains("Slot1Name: Barrett", sent);
        // The pickup tells Bob, whose gun it was, to remove his dropped copy.
        Assert.Contains("RPC remove() -> Bob", sent);
        Assert.False(drop.gameObject.activeSelf);
        Assert.Equal(new[] { "Barrett", "Glock" }, Me.GetComponent<WeaponControl>().weapons);
        DroppedGun old = Find<DroppedGun>("FNSCAR_obj(Clone)");
        // Alice's FNSCAR is left on the ground with its full 30/90 and the Stock skin.
        Assert.Equal(new object[] { 90, 30, "Stock" }, new object[] { old.ammo, old.clipAmmo, old.skin });
        // The left gun still exists 14.5 seconds after the pickup and is gone by 15.5 seconds; old
        // == null relies on a destroyed object comparing equal to null.
        p.Do("wait 13.5");
        Assert.True(old != null);
        p.Do("wait 1");
        Assert.True(old == null);
    }

    [Fact]
    public void G7_TheSniperScopesAndReloadingOrSwitchingUnscopes()
    {
        Play p = Armed("Barrett");
        WeaponControl w = Me.GetComponent<WeaponControl>();
        TouchControl look = Me.GetComponent<TouchControl>();
        Transform headCamera = look.head.Find("Camera");
        // Scoping opens the Scope panel, hides the crosshair, swaps the head camera for the
        // weapon's own camera and cuts look sensitivity from 1 to 0.25.
        Assert.Contains("panels: Scope", p.Do("tap ScopeBtn", "screen"));
        Assert.Null(GameObject.Find("Crosshair"));
        Assert.True(w.currentWeapon.transform.Find("Camera").gameObject.activeSelf && !headCamera.gameObject.activeSelf);
        Assert.Equal(0.25f, look.sensitivity);
        p.Do("tap ScopeBtn");
        Assert.True(GameObject.Find("Crosshair") != null && headCamera.gameObject.activeSelf && !w.scoped);
        Assert.Equal(1f, look.sensitivity);
        // Scope, fire, then tap the active slot to reload: the reload drops the scope.
        p.Do("tap ScopeBtn", "press FireBtn", "release FireBtn", "wait 1.5", "tap Slot1");
        Assert.False(w.scoped);
        // Three seconds later, scoping again and then switching to slot 2 also drops the scope and
        // brings sensitivity back to 1.
        p.Do("wait 3", "tap ScopeBtn", "tap Slot2");
        Assert.False(w.scoped);
        Assert.Equal(1f, look.sensitivity);
    }

    [Fact]
    public void G8_TheJoystickWalksTheAvatarAndTheRightHalfLooksAround()
    {
        Play p = Match();
        AudioSource feet = Me.GetComponent<AudioSource>();
        Transform view = GameManager.gameShell.localCamera;
        Vector3 from = Me.position;
        int steps = 0;
        AudioClip last = null;
        p.Do("drag Joystick 0 100");
        // 100 frames of 0.02 seconds make 2 seconds of walking; a step is counted on each frame
        // where the last clip played by the feet changes, which gives 5.
        for (int i = 0; i < 100; i++)
        {
            p.Do("wait 0.02");
            steps += feet.lastPlayed != last ? 1 : 0;
            last = feet.lastPlayed;
        }
        Assert.Equal(5, steps);
        // 20 to 21 units in 2 seconds, made along the camera's forward direction.
        Assert.InRange((Me.position - from).magnitude, 20, 21);
        Assert.Equal(1f, Vector3.Dot((Me.position - from).normalized, view.forward), 3);
        Assert.True(Me.GetComponent<Animator>().GetBool("walking"));
        p.Do("release Joystick", "wait 0.1");
        Assert.False(Me.GetComponent<Animator>().GetBool("walking"));

        // Touches at x 1000 and 1100 fall on the right half of the screen, so dragging from there
        // turns the view.
        p.Do("touch 1000 300", "touch 1100 300");
        Assert.True(view.forward.z > 0);
        // Dragging far in each direction shows that the pitch stops at about 43 degrees up and
        // about 60 degrees down.
        for (int i = 1; i < 1200; i++)
        {
            p.Do("touch 1100 " + (300 + 60 * i));
        }
        Assert.InRange(System.Math.Asin(view.forward.y) * 180 / System.Math.PI, 42.9, 43.05);
        for (int i = 1; i < 2700; i++)
        {
            p.Do("touch 1100 " + (-60 * i));
        }
        Assert.InRange(System.Math.Asin(view.forward.y) * 180 / System.Math.PI, -60.05, -59.9);

        // Once the touch ends, the avatar placed at height 5 falls 0.8 units in the first 0.1
        // seconds and is on the ground at 0 a second later.
        p.Do("untouch");
        Me.position = new Vector3(0, 5, 0);
        p.Do("wait 0.1");
        Assert.Equal(4.2f, Me.position.y, 2);
        p.Do("wait 1");
        Assert.Equal(0f, Me.position.y);
    }

    [Fact]
    public void G9_DamageBleedsAndHealsAndAKillDropsTheGunAndShowsTheKiller()
    {
        Play p = Match();
        p.Do("join Bob 2", "hit Bob 40");
        Health health = Me.GetComponent<Health>();
        Assert.Equal(60f, health.health);
        // 40 damage out of 100 health shows as a blood overlay at 0.4 alpha.
        Assert.Equal(0.4f, Find<Image>("Blood").color.a, 3);
        // Health stays at 60 for 4.9 seconds after the hit and is rising by 5.4 seconds.
        p.Do("wait 4.9");
        Assert.Equal(60f, health.health);
        p.Do("wait 0.5");
        Assert.True(health.health > 60);

        // The fatal hit gives Bob 10 XP, a chat line, a blue point and a kill, and gives Alice a
        // death.
        string screen = p.Do("hit Bob 100", "screen");
        Assert.Contains("RPC addXP(10) -> Bob", screen);
        Assert.Contains("ChatLine0: Bob killed Alice", screen);
        Assert.Contains("KilledBy: Killed by Bob", screen);
        Assert.Contains("BluePoints: 1 Points", screen);
        Assert.Equal(1, GameManager.getPhotonPlayerByName("Bob").customProperties["kills"]);
        Assert.Equal(1, PhotonNetwork.player.customProperties["deaths"]);
        // The FNSCAR Alice drops when she dies keeps its 90 reserve rounds.
        Assert.Equal(90, Find<DroppedGun>("FNSCAR_obj(Clone)").ammo);
        Assert.True(GameObject.Find("PlayerRag(Clone)") != null);
        // The dead player has no avatar, and the death camera follows the killer.
        Assert.True(GameManager.gameShell.localPlayer == null);
        Assert.Equal(GameManager.getPlayerTransformByName("Bob"), GameManager.instance.deathCamera.GetComponent<DeathCamera>().target);
        Assert.True(GameManager.instance.deathCamera.activeSelf);
    }

    [Fact]
    public void G10_RespawnCountsDownAndTooLongDeadDisconnects()
    {
        Play p = Match();
        // The respawn countdown starts at 4.9 seconds, shown in the same Do as the fatal hit.
        Assert.Contains("RespawnTime: Respawn (4.9s)", p.Do("join Bob 2", "hit Bob 100", "screen"));
        // A tap 3 seconds after death is ignored; a tap at 4 seconds respawns her.
        p.Do("wait 3", "tap RespawnBtn2");
        Assert.True(GameManager.gameShell.dead);
        p.Do("wait 1", "tap RespawnBtn2");
        Assert.False(GameManager.gameShell.dead);
        Assert.True(Me != null);

        // Once the countdown ends the label drops the time and the respawn button turns green.
        Assert.Contains("RespawnTime: Respawn\n", p.Do("hit Bob 100", "wait 5", "screen"));
        Assert.Equal(new Color(35f / 255f, 124f / 255f, 15f / 255f), Find<Image>("RespawnBtn2").color);
        // After 125.5 seconds dead (5 + 120.5), the player is disconnected and sent back to the
        // main menu with a message.
        string screen = p.Do("wait 120.5", "screen");
        Assert.Contains("Message: Disconnected due to inactivity.", screen);
        Assert.Contains("panels: Main, MessageBox", screen);
        Assert.Null(PhotonNetwork.room);
    }

    [Fact]
    public void G11_ChatShowsFourLinesNewestFirstCensoredForFiveSeconds()
    {
        Play p = Match();
        // The swear word is masked with one asterisk per letter.
        string screen = p.Do("tap ChatBtn", "type ChatInput hello shit", "tap SendBtn", "screen");
        Assert.Contains("ChatLine0: <Alice> hello ****", screen);
        // Sending closes the chat panel, so no panel is listed.
        Assert.Contains("panels: \n", screen);
        screen = p.Do("join Bob 2", "say Bob one", "say Bob two", "say Bob three", "screen");
        // Four lines at most, newest on top; Bob's join notice is the oldest line still shown.
        Assert.Contains("ChatLine0: <Bob> three\nChatLine1: <Bob> two\nChatLine2: <Bob> one\nChatLine3: Bob connected.", screen);
        // Lines clear 5.2 seconds later.
        Assert.Contains("ChatLine0: \nChatLine1: \n", p.Do("wait 5.2", "screen"));
        Assert.Contains("ChatLine0: Bob disconnected.", p.Do("leave Bob", "screen"));
    }

    [Fact]
    public void G12_TheScoreboardListsEachTeam()
    {
        Play p = Match();
        // Bob is given 2 kills and 1 death before the scoreboard opens.
        p.Do("join Bob 2", "score Bob 2 1", "tap ScoreBtn");
        Assert.Contains("panels: Scoreboard", p.Do("screen"));
        Transform red = GameObject.Find("RedTeam").transform.Find("Slots/Content");
        Transform blue = GameObject.Find("BlueTeam").transform.Find("Slots/Content");
        Assert.Equal(new[] { "Alice", "0", "0" }, Slot(red));
        Assert.Equal(new[] { "Bob", "2", "1" }, Slot(blue));
        Assert.Equal("green-01", blue.GetChild(0).Find("Rank").GetComponent<Image>().sprite.name);
        // Tapping ScoreBtn again closes the scoreboard.
        Assert.Contains("panels: \n", p.Do("tap ScoreBtn", "screen"));
    }

    /// <summary>
    /// Requires exactly one slot in the team list and returns its name, kills and deaths texts.
    /// </summary>
    static string[] Slot(Transform content)
    {
        Assert.Equal(1, content.childCount);
        Transform slot = content.GetChild(0);
        return new[] { slot.Find("Name").GetComponent<Text>().text, slot.Find("Kills").GetComponent<Text>().text, slot.Find("Deaths").GetComponent<Text>().text };
    }

    [Fact]
    public void G13_TwentyKillsAfterTwentySecondsEndTheMatchWithItsRewards()
    {
        Play p = Match();
        // Dan is in the room but has set no properties yet; Carl's KDR counts his 0 deaths as 1.
        PhotonServer.Join("Dan", new Hashtable());
        // Bob's 19 kills plus his kill of Alice make 20, and that kill comes after the 20-second
        // wait.
        string screen = p.Do("join Bob 2", "join Carl 2", "score Bob 19 1", "score Carl 1 0", "wait 20", "hit Bob 100", "screen");
        foreach (string shown in new[] { "Winner: <color=#0DAEFFFF>Blue Team</color> wins!",
            "Awards: Most Kills - <color=#0DAEFFFF>Bob</color>\nMost Deaths - <color=#FF1F1FFF>Alice</color>\nHighest KDR - <color=#0DAEFFFF>Bob</color>",
            "GoldEarned: +4 Match Bonus\n\n", "TotalGold: 79", "RankEarned: +3 Match Bonus", "RankProgressText: 33xp", "Scoreboard, GameOver\n" })
        {
            Assert.Contains(shown, screen);
        }
        Assert.False(GameManager.gameShell.inProgress);
        // The saved profile records the new coin total and the 3 XP.
        Assert.Contains("coins=79/", p.Saved());
        Assert.Contains("xp=3/", p.Saved());
    }

    [Fact]
    public void G14_XPPopsUpAndTheThresholdRanksUp()
    {
        Play p = Match();
        PhotonView me = Me.GetComponent<PhotonView>();
        // The XP label counts down what is left to the next rank: 36 at the start, 26 after 10 XP.
        PhotonServer.RPC(me, "addXP", 10);
        string screen = p.Do("screen");
        Assert.Contains("XPPopUp: +10", screen);
        Assert.Contains("XP: 26xp", screen);
        for (int i = 0; i < 3; i++)
        {
            PhotonServer.RPC(me, "addXP", 10);
        }
        // 40 XP in all passes the 36 threshold: the rank becomes green-02, the label shows the
        // next rank's 43, and the save holds level 2 with 0 XP.
        screen = p.Do("screen");
        Assert.Contains("XP: 43xp", screen);
        Assert.Contains("Rank image: green-02", screen);
        Assert.Contains("RankPopupIcon image: green-02", screen);
        Assert.Contains("show", Find<Animator>("RankPopup").triggers);
        Assert.Contains("level=2/xp=0/", p.Saved());
    }

    [Fact]
    public void G15_TheNextRoundStartsFifteenSecondsAfterTheMatch()
    {
        Play p = Match();
        Transform before = Me;
        // 300 seconds of match plus 14.98 seconds leaves 0.02 seconds of the 15-second break,
        // which shows rounded up as 1s.
        Assert.Contains("NextRound: Next round in 1s", p.Do("wait 300", "wait 14.98", "screen"));
        // The new round resets the clock, the team points, the panels and the players' kills, and
        // replaces the avatar.
        string screen = p.Do("wait 1", "screen");
        Assert.Contains("TimeLeft: 04:59", screen);
        Assert.Contains("RedPoints: 0 Points", screen);
        Assert.Contains("panels: \n", screen);
        Assert.True(before == null && Me != null && GameManager.gameShell.inProgress);
        Assert.Equal(0, PhotonNetwork.player.customProperties["kills"]);
        Assert.Equal("84", Saving.getValue("coins"));

        // The master killed by the deciding kill; the new avatar is made on a network tick frame.
        p = Match();
        p.Do("join Bob 2", "wait 20", "score Alice 20 0", "hit Bob 100", "wait 14.9");
        Assert.True(GameManager.gameShell.dead && GameManager.gameShell.deathScreen.activeSelf);
        string start = "";
        // Steps one frame at a time until the new avatar exists, gathering that output to check
        // that no exception was thrown.
        while (Me == null)
        {
            start += p.Do("wait 0.02");
        }
        // The new avatar has already sent its network state on the frame that made it.
        Assert.NotNull(PhotonServer.LastSent(Me.GetComponent<PhotonView>()));
        Assert.DoesNotContain("Exception", start);
        screen = p.Do("screen");
        Assert.Contains("panels: \n", screen);
        // Exactly one nametag over Alice means no second avatar was left behind.
        Assert.Equal(1, Play.Count(screen, "Nametag over Alice"));
        Assert.False(GameManager.gameShell.dead || GameManager.instance.deathCamera.activeSelf);
    }

    [Fact]
    public void G16_LeavingSavesTheMatchAndReturnsToTheMenuAndTheRoomKeepsGoing()
    {
        Play p = Match();
        PhotonServer.RPC(Me.GetComponent<PhotonView>(), "addXP", 10);
        // Kept so that the rejoin below can check the match clock carries on from the room's
        // stored start rather than restarting.
        object start = PhotonNetwork.room.customProperties["start"];
        // Bob kills Alice, she watches the video ad (balance 77), then leaves the match through
        // the menu.
        string screen = p.Do("join Bob 2", "hit Bob 100", "tap VideoAd", "tap MenuBtn", "tap Leave", "wait 0.1", "screen");
        Assert.Contains("Balance: 77", screen);
        Assert.Contains("panels: Main", screen);
        Assert.Null(PhotonNetwork.room);
        Assert.Contains("xp=10/", p.Saved());

        // Rejoining Office while Bob keeps the room going: Alice is no longer the master client.
        // Carl joins and Bob moves, and every avatar appears once, with no errors.
        string again = p.Do("tap Play", "tap Office", "wait 0.3", "join Carl 1", "move Bob -5 0 0", "wait 2", "screen");
        Assert.False(PhotonNetwork.isMasterClient);
        Assert.True(GameManager.instance.currentMap.activeSelf && Me != null);
        Assert.Contains("Nametag over Carl: Carl", again);
        Assert.Equal(1, Play.Count(again, "Nametag over Bob"));
        Assert.Equal(1, Play.Count(again, "Nametag over Alice"));
        Assert.True(Vector3.Distance(new Vector3(-5, 0, 0), GameManager.getPlayerTransformByName("Bob").position) < 0.01f);
        Assert.DoesNotContain("Exception", again);
        Assert.DoesNotContain("failed", again);
        Assert.Equal((double)start, GameManager.gameShell.gameStart);
    }

    [Fact]
    public void G17_SettingsKeepTheSensitivity()
    {
        Play p = Match();
        Assert.Contains("panels: SettingsMenu", p.Do("tap SettingsBtn", "screen"));
        p.Do("slide Sensitivity 0.8", "tap SaveSettings");
        Assert.Equal(0.8f, PlayerPrefs.GetFloat("sensitivity"));
        // The touch control uses twice the stored slider value: 0.8 gives 1.6.
        Assert.Equal(1.6f, Me.GetComponent<TouchControl>().sensitivity);
        Assert.Null(GameObject.Find("SettingsMenu"));
        // A new Play on the same save folder checks that the setting survives a restart.
        new Play(p.folder).Do("tap Play", "tap Office", "wait 0.06");
        Assert.Equal(1.6f, Me.GetComponent<TouchControl>().sensitivity);
    }

    [Fact]
    public void G18_RewardedVideosOnTheDeathScreenAndAtGameOver()
    {
        Play p = Match();
        p.Do("join Bob 2", "hit Bob 100");
        Assert.Contains("Video ad plays", p.Do("tap VideoAd"));
        Assert.Null(GameObject.Find("VideoAd"));
        Assert.Contains("coins=77/", p.Saved());
        p.Do("wait 5", "tap RespawnBtn2", "score Bob 19 0", "wait 16", "hit Bob 100");
        Assert.Equal("81", Saving.getValue("coins"));
        p.Do("tap VideoAdGameOver");
        Assert.Null(GameObject.Find("VideoAdGameOver"));
        Assert.Contains("coins=83/", p.Saved());
    }

    [Fact]
    public void G19_OtherPlayersAreShownMovedAndToldAboutMe()
    {
        Play p = Match();
        string sent = p.Do("join Bob 2", "join Carl 1", "wait 1", "screen");
        // Bob, on the other team, has an empty nametag, while teammate Carl's shows his name.
        Assert.Contains("Nametag over Bob: \nNametag over Carl: Carl", sent);
        // Alice tells Bob her name, both weapons with their skins and the active index, and her
        // skin.
        foreach (string rpc in new[] { "RPC setNameTag(Alice) -> Bob", "RPC setWeapons([FNSCAR, Glock], [Stock, Stock], 0) -> Bob", "RPC setSkin(Private) -> Bob" })
        {
            Assert.Contains(rpc, sent);
        }
        Transform bob = GameManager.getPlayerTransformByName("Bob");
        Assert.True(bob.GetComponent<WeaponControl>().getWeapon("FNSCAR").gameObject.activeSelf);
        Assert.True(bob.Find("Body/Armature/hips/chest/Vests/Private").gameObject.activeSelf);
        Assert.Equal(new Vector3(-10, 0, 0), bob.position);
        // A remote move only goes partway at once: 0.5 of the 5 units on z. Firing plays that
        // weapon's shot sound from Bob's head.
        p.Do("move Bob -10 0 5 firing");
        Assert.Equal(0.5f, bob.position.z, 3);
        Assert.Equal("FNSCARShot", bob.Find("Body/Armature/hips/chest/head").GetComponent<AudioSource>().lastPlayed.name);
        System.Collections.Generic.List<object> state = PhotonServer.LastSent(Me.GetComponent<PhotonView>());
        // Alice's last sent state holds six values, the first being her position.
        Assert.Equal(Me.position, state[0]);
        Assert.Equal(6, state.Count);

        int blue = GameManager.gameShell.blueTeam;
        Assert.Contains("ChatLine0: Bob disconnected.", p.Do("leave Bob", "screen"));
        // Bob leaving lowers the blue count by one and destroys his avatar.
        Assert.Equal(blue - 1, GameManager.gameShell.blueTeam);
        Assert.True(bob == null);
    }

    [Fact]
    public void G20_DevModeStartsTheGameSceneAloneOffline()
    {
        // Dev mode runs the game scene offline with Alice as master client, level 1 and the
        // Anarchist hat.
        Play p = new Play(dev: true);
        p.Do("wait 0.1");
        Assert.True(PhotonNetwork.offlineMode && PhotonNetwork.isMasterClient);
        Assert.Equal(1, PhotonNetwork.player.customProperties["level"]);
        Assert.True(Me.Find("Body/Armature/hips/chest/Hats/Anarchist").gameObject.activeSelf);
        Assert.Equal(new[] { "FNSCAR", "Glock" }, Me.GetComponent<WeaponControl>().weapons);
        // Walking and firing briefly must move her past x = -4 and use rounds from the FNSCAR's
        // 30.
        p.Do("drag Joystick 0 100", "wait 0.5", "release Joystick", "press FireBtn", "wait 0.3", "release FireBtn");
        Assert.True(Me.position.x < -4);
        Assert.True(Me.GetComponent<WeaponControl>().currentWeapon.clipAmmo < 30);
        p.Do("join Bob 2", "hit Bob 100");
        Assert.True(GameManager.gameShell.dead);
        p.Do("wait 5", "tap RespawnBtn2");
        Assert.True(!GameManager.gameShell.dead && Me != null);
    }

    [Fact]
    public void G21_TheHudAndSceneParts()
    {
        Play p = Match();
        // 50.00 FPS is drawn in green.
        Assert.Contains("FPS: 50.00 FPS", p.Do("wait 0.5", "screen"));
        Assert.Equal(Color.green, Find<Text>("FPS").color);
        p.Do("press FireBtn", "wait 0.3", "release FireBtn");
        // The crosshair spread from firing falls back to 0 or below within a second.
        Assert.True(GameManager.crosshair.factor > 0);
        p.Do("wait 1");
        Assert.True(GameManager.crosshair.factor <= 0);
        // ChatBtn opens and closes the SendWindow panel.
        Assert.Contains("panels: SendWindow", p.Do("tap ChatBtn", "screen"));
        Assert.Contains("panels: \n", p.Do("tap ChatBtn", "screen"));

        Bullet bullet = Find<Bullet>("Bullet");
        Assert.True(bullet.ended);
        // The bullet has finished its flight and stopped at x = -102.
        Assert.Equal(-102f, bullet.transform.position.x);
        MeshFilter desks = Find<MeshFilter>("Desks");
        // The desks are merged into one mesh with these three vertices, and the separate Desk1
        // object no longer exists.
        Assert.Equal(new[] { new Vector3(2, 0, 0), new Vector3(3, 0, 0), new Vector3(0, 1, 3) }, desks.mesh.vertices);
        Assert.Null(GameObject.Find("Desk1"));

        GameObject gun = GameObject.Find("Gun");
        // R plays the reload trigger and the GunReload sound.
        p.Do("key R");
        Assert.Contains("reload", gun.GetComponent<Animator>().triggers);
        Assert.Equal("GunReload", gun.GetComponent<AudioSource>().lastPlayed.name);
        // Space right after R leaves shooting false; 1.6 seconds later it sets it, and one frame
        // after that it is false again.
        p.Do("key Space");
        Assert.False(gun.GetComponent<Animator>().GetBool("shooting"));
        p.Do("wait 1.6", "key Space");
        Assert.True(gun.GetComponent<Animator>().GetBool("shooting"));
        p.Do("wait 0.02");
        Assert.False(gun.GetComponent<Animator>().GetBool("shooting"));

        // Once the death camera is active, it faces Bob, the killer.
        p.Do("join Bob 2", "hit Bob 100", "wait 0.1");
        Transform camera = GameManager.instance.deathCamera.transform;
        Vector3 toBob = (GameManager.getPlayerTransformByName("Bob").position - camera.position).normalized;
        Assert.Equal(1f, Vector3.Dot(toBob, camera.forward), 3);
    }

    [Fact]
    public void G22_CallsForOtherScripts()
    {
        Play p = Match();
        // Rank icons can be looked up by an int or a numeric string.
        Assert.Equal(new[] { "green-07", "green-12" }, new[] { Ranking.getRankIcon(7).name, Ranking.getRankIcon("12").name });
        // 0xFF4411 splits into the bytes 0xFF, 0x44 and 0x11, which are 255, 68 and 17, with alpha
        // set to 255.
        Color32 c = Util.convertHex(0xFF4411);
        Assert.Equal(new[] { 255, 68, 17, 255 }, new int[] { c.r, c.g, c.b, c.a });
        // appendValue joins strings ("a" then "b" gives "ab"); incrementValue adds numbers (2 + 3
        // = 5).
        Saving.appendValue("tags", "a");
        Saving.appendValue("tags", "b");
        Saving.incrementValue("kills", 2);
        Saving.incrementValue("kills", 3);
        Assert.Equal(new[] { "ab", "5" }, new[] { Saving.getValue("tags"), Saving.getValue("kills") });
        Assert.True(Saving.hasValue("tags") && !Saving.hasValue("never set"));
        // Both timestamps agree with the system clock to within a second.
        Assert.InRange(GameManager.GetCurrentUnixTimestampSeconds() - System.DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -1, 0);
        Assert.InRange(GameManager.GetCurrentUnixTimestampMillis() / 1000 - GameManager.GetCurrentUnixTimestampSeconds(), -1, 0);
        Assert.Equal("Little Town", GameManager.instance.getRandomMap());

        p.Do("join Bob 2", "score Bob 0 3", "wait 10");
        // 10 seconds into the 300-second match leaves 290.
        Assert.Equal(290, GameManager.gameShell.getTimeRemaining(), 1);
        Assert.Equal("Bob", Scoreboard.getMostDeathsPlayer());
        PhotonServer.Join("Dan", new Hashtable());
        // Alice is team 1 and Bob team 2; Dan is in the room without a team property, giving -1;
        // Eve is not in the room, giving 0.
        Assert.Equal(new[] { 1, 2, -1, 0 }, new[] { GameManager.getPlayerTeam("Alice"), GameManager.getPlayerTeam("Bob"), GameManager.getPlayerTeam("Dan"), GameManager.getPlayerTeam("Eve") });
        // Dan is counted in neither team.
        Assert.Equal(new[] { 1, 1 }, new[] { GameManager.getTeamCount(1), GameManager.getTeamCount(2) });

        GameObject terrain = new GameObject("Terrain", typeof(Terrain));
        TerrainData data = new TerrainData { size = new Vector3(100, 0, 100) };
        // A 2x2 alphamap on a 100x100 terrain: one cell is weighted 0.2/0.8 toward layer 1, and
        // the others are all layer 0. A point at z 60 gives layer 1 and one at z 10 gives layer 0.
        data.SetAlphamaps(0, 0, new float[,,] { { { 1, 0 }, { 1, 0 } }, { { 0.2f, 0.8f }, { 1, 0 } } });
        terrain.GetComponent<Terrain>().terrainData = data;
        Assert.Equal(new[] { 0, 1 }, new[] { Footsteps.GetMainTexture(new Vector3(10, 0, 10)), Footsteps.GetMainTexture(new Vector3(10, 0, 60)) });

        // A direct shoot() call sends Bob the same 25 damage as the fire button.
        Me.GetComponent<WeaponControl>().currentWeapon.shoot();
        Assert.Contains("RPC takeDamage(25, Alice) -> Bob", p.All);
        PhotonView me = Me.GetComponent<PhotonView>();
        PhotonServer.RPC(me, "setMap", "Little Town", "Alice");
        PhotonServer.RPC(me, "setRoomName", "Room 7");
        // setMap shows the named map and allows spawning; setRoomName stores the name.
        Assert.True(GameManager.instance.currentMap.name == "Little Town" && GameManager.instance.currentMap.activeSelf && GameManager.readyToSpawn);
        Assert.Equal("Room 7", GameManager.instance.roomName);
    }
}
