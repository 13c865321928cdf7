using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
    static bool Owned(string store, int child = -1)
    {
        Transform t = GameObject.Find(store).transform;
        return (child < 0 ? t : t.GetChild(child)).GetComponent<StoreItem>().owned;
    }

    [Fact]
    public void M1_NewPlayerMakesAProfileButNotWithoutAName()
    {
        Play p = new Play();
        Assert.Contains("panels: NewPlayer", p.Do("tap OK", "screen"));
        string screen = p.Do("type NameInput Alice", "tap OK", "screen");
        foreach (string shown in new[] { "PlayerName: Alice", "Balance: 75", "Level: (1)", "RankIcon image: green-01", "Version: v2.0.11", "panels: Main" })
        {
            Assert.Contains(shown, screen);
        }
        Assert.True(File.Exists(Path.Combine(p.folder, "data.bin")) && File.Exists(Path.Combine(p.folder, "load.bin")));
        Assert.True(Owned("FN SCAR") && Owned("FN SCAR", 0) && Owned("Glock") && Owned("Glock", 0));
        Assert.False(Owned("Barrett"));
        Assert.Equal(new[] { true, false }, System.Array.ConvertAll(GameObject.Find("Skins").GetComponents<StoreItem>(), s => s.owned));
    }
}
