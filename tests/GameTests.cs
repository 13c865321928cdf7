using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests
{
    static Transform Me { get { return GameManager.gameShell.localPlayer; } }

    /// <summary>Alice's profile, then the Office map: the match is on.</summary>
    static Play Match()
    {
        Play p = Play.Profile();
        p.Do("tap Play", "tap Office", "wait 0.2");
        return p;
    }

    [Fact]
    public void M5_G1_FindingAGameStartsTheMatchOnThatMap()
    {
        Play p = Play.Profile();
        Assert.Contains("panels: FindGame", p.Do("tap Play", "tap Office", "screen"));
        string screen = p.Do("wait 0.2", "screen");
        Assert.Equal("Office", GameManager.instance.currentMap.name);
        Assert.True(GameManager.instance.currentMap.activeSelf);
        Hashtable me = PhotonNetwork.player.customProperties;
        Assert.Equal(new object[] { 1, 0, 0, 1 }, new[] { me["team"], me["kills"], me["deaths"], me["level"] });
        Assert.Equal("Office", PhotonNetwork.room.customProperties["map"]);
        Assert.IsType<double>(PhotonNetwork.room.customProperties["start"]);
        Assert.Equal(Color.yellow, GameObject.Find("RedPoints").GetComponent<Text>().color);
        foreach (string shown in new[] { "RedPoints: 0 Points", "BluePoints: 0 Points", "XP: 36xp", "Rank image: green-01", "Nametag over Alice: Alice",
            "Slot1Ammo: 30/90", "Slot1Name: FNSCAR", "Slot2Ammo: 12/36", "Slot2Name: Glock" })
        {
            Assert.Contains(shown, screen);
        }
        Assert.Equal(GameManager.instance.currentMap.transform.Find("Spawn").position, Me.position);
        Assert.True(Me.Find("Body/Armature/hips/chest/Hats/Private").gameObject.activeSelf);
        Assert.False(Me.Find("Body/Armature/hips/chest/Hats/Anarchist").gameObject.activeSelf);
        WeaponControl weapons = Me.GetComponent<WeaponControl>();
        Assert.Equal(0, weapons.weaponIndex);
        Assert.True(weapons.currentWeapon is AutomaticWeapon && weapons.currentWeapon.gameObject.activeSelf);
    }
}
