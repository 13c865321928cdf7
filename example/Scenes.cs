// The host example's two scenes, built in code with the objects, child orders and inspector values the scripts read.
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Registers the two scenes with EngineHost, index 0 named Menu and index 1 named Test, each built
/// in code when loaded. Menu lays out the profile labels and the menu panels, whose buttons call
/// MenuHandler, Saving or the message box. It then adds the scripts on a Game object and builds the
/// store items StoreManager gathers. Game builds GameManager with two inactive maps, the other
/// script objects and the HUD, whose buttons call GameManager methods or toggle panels. Both clear
/// Build.panels first, so Host's screen command lists only the current scene's panels.
/// </summary>
static class Scenes
{
    /// <summary>
    /// Store object names, with a space in FN SCAR, unlike the prefab and table names.
    /// </summary>
    static readonly string[] StoreWeapons = { "FN SCAR", "Glock", "Barrett", "Remington", "AA12" };

    public static void Register(bool devMode)
    {
        EngineHost.RegisterScene(0, "Menu", Menu);
        // The flag is captured here and handed to GameManager when the scene is built.
        EngineHost.RegisterScene(1, "Test", () => Game(devMode));
    }

    /// <summary>Scene 0: the menus, the profile texts, the store and the objects holding the menu scripts.</summary>
    static void Menu()
    {
        panels.Clear();
        Transform canvas = Obj("Canvas", null, typeof(RectTransform)).transform;
        Transform info = Obj("Info", canvas, typeof(RectTransform)).transform;
        Label("Version", info);
        Label("PlayerName", info);
        Label("Balance", info);
        Label("Level", info);
        Picture("RankIcon", info);

        // Game carries the menu scripts; each is added before the buttons that capture it in their
        // calls.
        GameObject game = new GameObject("Game");
        Transform menus = Obj("Menus", canvas, typeof(RectTransform)).transform;
        Transform main = Panel("Main", menus).transform;
        Transform play = Panel("Play", menus).transform;
        Transform newPlayer = Panel("NewPlayer", menus).transform;
        Label("Finding", Panel("FindGame", menus).transform, "Finding a game...");
        MenuHandler handler = game.AddComponent<MenuHandler>();
        Btn("Play", main, () => handler.openMenu("Play"));
        Btn("Twitter", main, handler.openTwitter);
        // Starts hidden and is handed to MainMenu below.
        GameObject freeCoins = Inactive(Btn("FreeCoins", main));
        Picture("FreeCoinsIcon", freeCoins.transform);
        Label("FreeCoinsText", freeCoins.transform, "+15 coins");
        Label("FreeCoinsLoading", freeCoins.transform, "Loading...");
        Btn("Office", play, () => handler.loadMap("Office"));
        Btn("Little Town", play, () => handler.loadMap("Little Town"));
        Btn("Back", play, handler.back);

        // Hidden at first; its OK button only hides it again, and Util gets it below.
        GameObject messageBox = Inactive(Panel("MessageBox", canvas));
        Btn("MessageOK", messageBox.transform, () => messageBox.SetActive(false));
        Label("Message", messageBox.transform);

        Saving saving = game.AddComponent<Saving>();
        InputField nameField = Obj("NameInput", newPlayer, typeof(RectTransform), typeof(InputField)).GetComponent<InputField>();
        // The field itself is passed, so newGame reads whatever was typed when OK is tapped.
        Btn("OK", newPlayer, () => saving.newGame(nameField));
        With<MainMenu>(game, m => { m.freeCoins = freeCoins; m.timeAddress = "http://127.0.0.1:" + Host.timePort + new System.Uri(m.timeAddress).AbsolutePath; });
        game.AddComponent<MyV4VC>();
        With<Util>(game, u => u.messageBox = messageBox);
        game.AddComponent<Global>();

        GameObject store = new GameObject("Store");
        // Each weapon item gets a StoreWeapon and a child named after it plus Skins holding a
        // Stock WeaponSkin item.
        foreach (string weapon in StoreWeapons)
        {
            GameObject item = Obj(weapon, store.transform);
            With<StoreWeapon>(item, w => w.type = "Weapon");
            With<StoreItem>(Obj(weapon + " Skins", item.transform), s => { s.name = "Stock"; s.type = "WeaponSkin"; });
        }
        // All character skins are StoreItems on one Skins object.
        GameObject characters = Obj("Skins", store.transform);
        foreach (string skin in Prefabs.Skins)
        {
            With<StoreItem>(characters, s => { s.name = skin; s.type = "Skin"; });
        }
        // Added last, once the items exist. Its Awake gathers StoreItems from the store's direct
        // children only, so the weapon skin items one level down are not in storeItems. Because
        // the store survives loads, within one run a later Menu builds a second store that
        // destroys itself.
        store.AddComponent<StoreManager>();
    }

    /// <summary>The game scene "Test": GameManager with its maps, the HUD and its panels, the scene parts.</summary>
    static void Game(bool devMode)
    {
        panels.Clear();
        // GameManager's object also carries Crosshair.
        GameObject managerObject = new GameObject("GameManager");
        managerObject.AddComponent<Crosshair>();
        GameObject deathCamera = Inactive(new GameObject("deathCamera"));
        deathCamera.AddComponent<DeathCamera>();
        // Office at the origin and Little Town 500 along x, both inactive.
        GameObject office = Map("Office", 0, 0);
        GameObject town = Map("Little Town", 500, 0);
        // A Desks part under Office with MeshCombiner and an empty mesh, and two children with
        // meshes at different offsets: Desk1 at (2, 0, 0) with two vertices, Desk2 at (0, 0, 3)
        // with one.
        GameObject part = Obj("Desks", office.transform);
        part.AddComponent<MeshCombiner>();
        Mesh(part);
        Mesh(At(Obj("Desk1", part.transform), 2, 0, 0), new Vector3(0, 0, 0), new Vector3(1, 0, 0));
        Mesh(At(Obj("Desk2", part.transform), 0, 0, 3), new Vector3(0, 1, 0));
        // Added once the maps and the death camera exist; the instance is kept for the buttons
        // wired below.
        GameManager manager = With<GameManager>(managerObject, g =>
        {
            g.devMode = devMode;
            g.deathCamera = deathCamera;
            g.maps = new[] { office, town };
        });

        new GameObject("ChatManager").AddComponent<ChatManager>();
        new GameObject("Ads").AddComponent<MyV4VC>();
        new GameObject("HUDFPS").AddComponent<HUDFPS>();
        new GameObject("Bullet").AddComponent<Bullet>();
        GameObject gun = new GameObject("Gun", typeof(Animator), typeof(AudioSource));
        With<GunControl>(gun, g => { g.reloadSound = new AudioClip { name = "GunReload" }; g.sound = new AudioClip { name = "GunShot" }; });

        Transform canvas = Obj("Canvas", null, typeof(RectTransform)).transform;
        Transform hud = Obj("Interactive", canvas, typeof(RectTransform)).transform;
        Obj("FireBtn", hud, typeof(RectTransform), typeof(Image), typeof(FireButton));
        // At (150, 150, 0) within the HUD.
        At(Obj("Joystick", hud, typeof(RectTransform), typeof(Joystick)), 150, 150, 0);
        // Each slot is a button holding its ammo label, icon and name label.
        foreach (string slotName in new[] { "Slot1", "Slot2" })
        {
            Transform slot = Btn(slotName, hud).transform;
            Label(slotName + "Ammo", slot);
            Picture(slotName + "Icon", slot);
            Label(slotName + "Name", slot);
        }
        Btn("ScopeBtn", hud);
        // Pickup has a Text and a Button but no Image, unlike what Btn builds.
        Obj("Pickup", hud, typeof(RectTransform), typeof(Text), typeof(Button));
        Btn("ScoreBtn", hud);

        Label("TimeLeft", canvas, "05:00");
        foreach (string team in new[] { "Red", "Blue" })
        {
            Transform score = Obj(team + "TeamScore", canvas, typeof(RectTransform)).transform;
            Picture(team + "Bar", score);
            Label(team + "Points", score);
        }
        Label("XPPopUp", canvas).gameObject.AddComponent<Animator>();
        Transform rank = Obj("RankStuff", canvas, typeof(RectTransform)).transform;
        Picture("RankBar", rank);
        Label("XP", rank);
        Picture("Rank", rank);
        GameObject rankPopup = Obj("RankPopup", canvas, typeof(RectTransform), typeof(Animator), typeof(AudioSource));
        Picture("RankPopupIcon", rankPopup.transform);
        Transform crosshair = Obj("Crosshair", canvas, typeof(RectTransform)).transform;
        // Four crosshair lines, L0 to L3.
        for (int i = 0; i < 4; i++)
        {
            Obj("L" + i, crosshair, typeof(RectTransform));
        }
        Panel("Scope", canvas);
        Picture("Blood", canvas);
        Label("FPS", canvas);
        Transform chat = Obj("Chat", canvas, typeof(RectTransform)).transform;
        for (int i = 0; i < 4; i++)
        {
            Label("ChatLine" + i, chat);
        }

        // Panels are not deactivated here, so SendWindow, SettingsMenu and Menu start active; the
        // toggles below open and close them.
        GameObject sendWindow = Panel("SendWindow", canvas);
        Obj("ChatInput", sendWindow.transform, typeof(RectTransform), typeof(InputField));
        Btn("SendBtn", sendWindow.transform);
        GameObject settings = Panel("SettingsMenu", canvas);
        Obj("Sensitivity", settings.transform, typeof(RectTransform), typeof(Scrollbar));
        // These buttons call the GameManager instance built above.
        Btn("SaveSettings", settings.transform, manager.saveSettings);
        GameObject menu = Panel("Menu", canvas);
        Btn("Leave", menu.transform, manager.mainMenu);
        // Each toggle is a HUD button whose ToggleButton opens and closes the panel given.
        Toggle("ChatBtn", hud, sendWindow);
        Toggle("SettingsBtn", hud, settings);
        Toggle("MenuBtn", hud, menu);

        Transform death = Panel("DeathScreen", canvas).transform;
        Label("KilledBy", Obj("Killer", death, typeof(RectTransform)).transform);
        Label("RespawnTime", Btn("RespawnBtn2", death).transform);
        Inactive(Btn("VideoAd", death, manager.showVideoAd));

        Transform board = Panel("Scoreboard", canvas).transform;
        foreach (string team in new[] { "RedTeam", "BlueTeam" })
        {
            // Gives Scoreboard the paths RedTeam/Slots/Content and BlueTeam/Slots/Content.
            Obj("Content", Obj("Slots", Obj(team, board, typeof(RectTransform)).transform, typeof(RectTransform)).transform, typeof(RectTransform));
        }

        Transform over = Panel("GameOver", canvas).transform;
        Label("Winner", over);
        Transform results = Obj("Results", over, typeof(RectTransform)).transform;
        Label("Awards", results);
        Label("RankEarned", results);
        // Gold holds the earned label, a hidden ad button and the total.
        Transform gold = Obj("Gold", results, typeof(RectTransform)).transform;
        Label("GoldEarned", gold);
        Inactive(Btn("VideoAdGameOver", gold, manager.showVideoAdGameOver));
        Label("TotalGold", gold);
        Picture("RankIconGO", results);
        Label("RankProgressText", results);
        Picture("RankProgress", results);
        Label("NextRound", over);
    }

    /// <summary>An inactive map with its Spawn; GameManager activates the one picked.</summary>
    static GameObject Map(string name, float x, float z)
    {
        // Spawn is placed by the map's offset and tagged Spawn; Host's join finds it by name under
        // the current map.
        GameObject map = Inactive(new GameObject(name));
        At(Obj("Spawn", map.transform), x, 0, z).tag = "Spawn";
        return map;
    }
}
