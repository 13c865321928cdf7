/*
 * These tests drive the menu scene through Play, which runs text commands on Host and returns what
 * was printed. They then check the printed screen, the save files and which StoreItem components
 * are owned. Each test starts from a new temp folder. A second Play on the same folder stands for
 * restarting the game with that save.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Finds the named GameObject and reads StoreItem on it, or on its child at that index when
    /// child is zero or more. A missing object throws rather than returning false.
    /// </summary>
    static bool Owned(string store, int child = -1)
    {
        Transform t = GameObject.Find(store).transform;
        return (child < 0 ? t : t.GetChild(child)).GetComponent<StoreItem>().owned;
    }

    [Fact]
    public void M1_NewPlayerMakesAProfileButNotWithoutAName()
    {
        Play p = new Play();
        // Tapping OK before typing any name leaves the NewPlayer panel showing.
        Assert.Contains("panels: NewPlayer", p.Do("tap OK", "screen"));
        string screen = p.Do("type NameInput Alice", "tap OK", "screen");
        foreach (string shown in new[] { "PlayerName: Alice", "Balance: 75", "Level: (1)", "RankIcon image: green-01", "Version: v2.0.11", "panels: Main" })
        {
            Assert.Contains(shown, screen);
        }
        // Creating the profile writes both data.bin and load.bin into the folder.
        Assert.True(File.Exists(p.SavePath) && File.Exists(Path.Combine(p.folder, "load.bin")));
        Assert.True(Owned("FN SCAR") && Owned("FN SCAR", 0) && Owned("Glock") && Owned("Glock", 0));
        Assert.False(Owned("Barrett"));
        // Skins carries two StoreItem components, and only the first one starts owned.
        Assert.Equal(new[] { true, false }, System.Array.ConvertAll(GameObject.Find("Skins").GetComponents<StoreItem>(), s => s.owned));
    }

    [Fact]
    public void M2_ReturningPlayerGetsTheMainMenuButAChangedSaveFailsItsChecksum()
    {
        Play first = Play.Profile();
        string screen = new Play(first.folder).Do("screen");
        Assert.Contains("PlayerName: Alice", screen);
        Assert.Contains("Balance: 75", screen);
        Assert.Contains("panels: Main", screen);

        // Changes the coins but re-encodes the same text without touching its checksum, so the
        // next load prints HACKER!! and falls back to NewPlayer.
        File.WriteAllText(first.SavePath, Saving.base64Encode(first.Saved().Replace("coins=75", "coins=9999")));
        Play again = new Play(first.folder);
        Assert.Contains("HACKER!!", again.All);
        Assert.Contains("panels: NewPlayer", again.Do("screen"));
    }

    [Fact]
    public void M3_ButtonsOpenMenusAndBackReturns()
    {
        Play p = Play.Profile();
        Assert.Contains("panels: Play", p.Do("tap Play", "screen"));
        Assert.Contains("panels: Main", p.Do("tap Back", "screen"));
        Assert.Contains("Open URL: https://twitter.com/example_studio", p.Do("tap Twitter"));
    }

    [Fact]
    public void M4_FreeCoinsOnceADayAndNoButtonWithoutTheTimeServer()
    {
        Play p = Play.Profile();
        // The wait gives the time request a moment to finish before the tap. 75 plus the reward
        // makes 90, and 86400 s is the 24 hours in the message.
        string screen = p.Do("wait 0.1", "tap FreeCoins", "screen");
        foreach (string shown in new[] { "Video ad plays", "Balance: 90", "Message: More coins will be available in 24 hours!", "Notification 2 in 86400 s" })
        {
            Assert.Contains(shown, screen);
        }
        // After the restart, the claimed reward keeps the FreeCoins button hidden.
        screen = new Play(p.folder).Do("wait 0.1", "screen");
        Assert.Contains("Balance: 90", screen);
        Assert.DoesNotContain("FreeCoins", screen);

        // Nothing listens on a freshly freed port, so the time request is refused.
        Play down = new Play(timePort: Play.FreePort());
        screen = down.Do("type NameInput Bo", "tap OK", "wait 0.1", "screen");
        Assert.Contains("error: Connection refused", screen);
        Assert.DoesNotContain("FreeCoins", screen);
    }

    [Fact]
    public void M5_ServerDownBringsBackTheMainMenu()
    {
        Play p = Play.Profile();
        string screen = p.Do("server down", "tap Play", "tap Office", "wait 0.1", "screen");
        Assert.Contains("Message: Unable to connect to game server: Network unavailable", screen);
        Assert.Contains("panels: Main, MessageBox", screen);
    }

    [Fact]
    public void M6_M7_TheBannerAndTheStoreOutliveAMatch()
    {
        Play p = Play.Profile();
        p.Do("tap Play", "tap Office", "wait 0.2");
        Assert.True(GameObject.Find("FN SCAR") != null);
        // Leaving the match must not add a second StoreManager or lose items. The `&& i` check
        // skips destroyed weapons.
        p.Do("tap MenuBtn", "tap Leave", "wait 0.2");
        Assert.Single(Object.FindObjectsOfType<StoreManager>());
        Assert.Equal(5, StoreManager.storeItems.FindAll(i => i is StoreWeapon && i).Count);
        Assert.StartsWith("FN SCAR:Stock;Stock;,Glock:Stock;Stock;,", Saving.getValue("weapons"));
        // The banner loads once for the whole run but is shown again after the match.
        Assert.Equal(1, Play.Count(p.All, "Banner YOUR_AD_UNIT_ID loads"));
        Assert.Equal(2, Play.Count(p.All, "Banner YOUR_AD_UNIT_ID shows at the Bottom"));
    }
}
