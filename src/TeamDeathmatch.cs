/*
 * Team deathmatch rules for the game shell: a 5-second respawn wait and a 20-point target. While
 * the local player is dead, tick counts the respawn timer down and updates the death screen.
 * handleDeath drops the weapon, spawns a ragdoll, destroys the networked player and starts the
 * timer. handleRespawn spawns a new player once the timer is low enough.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TeamDeathmatch : GameShell
{
    public override void init()
    {
        respawnWait = 5f;
        pointsToWin = 20;
    }

    public override bool hasWon()
    {
        if (blueTeamPoints == pointsToWin || redTeamPoints == pointsToWin)
            return true;
        else
            return false;
    }

    public override void tick()
    {
        if (dead)
        {
            respawnTimer -= Time.deltaTime;
            if (respawnTimer > 0)
            {
                // With 3.47 s left the text reads "Respawn (3.4s)": whole seconds, then
                // milliseconds divided by 100.
                TimeSpan t = TimeSpan.FromSeconds(respawnTimer);
                respawnTime.text = "Respawn (" + t.Seconds + "." + (t.Milliseconds / 100) + "s)";
            }
            else
            {
                respawnTime.text = "Respawn";
                deathScreen.transform.GetChild(1).GetComponent<Image>().color = new Color(35f / 255f, 124f / 255f, 15f / 255f);
            }

            // The timer keeps running below zero; at -120, which is 125 s after a death with the 5
            // s wait, the client disconnects.
            if (respawnTimer < -120)
            {
                print("Disconnected due to inactivity.");
                Util.scheduleMessage("Disconnected due to inactivity.");
                PhotonNetwork.Disconnect();
            }
        }
    }

    public override void spawnPlayer()
    {
        // The networked player is created at a fixed point and then moved to a random spawn; the
        // camera and touch controls are enabled only on this local instance.
        localPlayer = PhotonNetwork.Instantiate("Player v2", new Vector3(177.95f, 553.26f, 1033.43f), Quaternion.identity, 0).GetComponent<Transform>();
        localPlayer.position = getRandomSpawn();

        localPlayer.FindChild("Body").Find("Armature").FindChild("hips").FindChild("chest").FindChild("head").FindChild("Camera").gameObject.SetActive(true);
        localCamera = localPlayer.FindChild("Body").Find("Armature").FindChild("hips").FindChild("chest").FindChild("head").FindChild("Camera");
        localPlayer.GetComponent<TouchControl>().enabled = true;
        // Name tag and skin are sent to all clients so each one applies them to its copy of this
        // player.
        localPlayer.GetComponent<PhotonView>().RPC("setNameTag", PhotonTargets.All, PhotonNetwork.player.name);
        if (GameManager.instance.devMode)
        {
            localPlayer.GetComponent<PhotonView>().RPC("setSkin", PhotonTargets.All, "Anarchist");
        }
        else
        {
            localPlayer.GetComponent<PhotonView>().RPC("setSkin", PhotonTargets.All, Saving.getValue("character"));
        }
    }

    public override void handleDeath(Transform player, String killer)
    {
        PhotonView pv = player.GetComponent<PhotonView>();
        WeaponControl weaponControl = player.GetComponent<WeaponControl>();

        weaponControl.unscope();

        // This player's buffered RPCs are cleared before the new buffered drop call is sent, so
        // the dropped weapon's state is still replayed to players who join later.
        PhotonNetwork.RemoveRPCs(PhotonNetwork.player);
        GameObject weaponObject = PhotonNetwork.Instantiate(weaponControl.currentWeaponName.Replace(" ", "_") + "_obj", weaponControl.currentWeapon.transform.position, weaponControl.currentWeapon.transform.rotation, 0);
        weaponObject.GetComponent<PhotonView>().RPC("drop", PhotonTargets.AllBuffered, weaponControl.currentWeapon.ammo, weaponControl.currentWeapon.clipAmmo, weaponControl.skins[weaponControl.weaponIndex]);
        // The ragdoll direction comes from the killer's transform, looked up by name, as do the
        // death camera's target below.
        pv.RPC("spawnRagdoll", PhotonTargets.All, player.position, player.rotation, -GameManager.getPlayerTransformByName(killer).right, Saving.getValue("character"));

        // The player object is destroyed on the network only after the RPCs that use its view have
        // been sent.
        PhotonNetwork.Destroy(pv);

        GameManager.instance.deathCamera.SetActive(true);
        GameManager.instance.deathCamera.transform.position = player.position + player.up * 2;

        GameManager.instance.deathCamera.GetComponent<DeathCamera>().target = GameManager.getPlayerTransformByName(killer);

        GameManager.gameShell.deathScreen.SetActive(true);
        GameManager.gameShell.deathScreen.transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "Killed by " + killer;
        respawnTimer = respawnWait;
        deathScreen.transform.GetChild(1).GetComponent<Image>().color = new Color(90f / 255f, 90f / 255f, 90f / 255f);

        if (AdColony.IsV4VCAvailable(MyV4VC.instance.zoneId))
        {
            deathScreen.transform.GetChild(2).gameObject.SetActive(true);
        }

        dead = true;
    }

    public override void handleRespawn()
    {
        // Respawn is allowed once less than 1 s remains, so with a 5 s wait the player can respawn
        // after 4 s.
        if (dead && respawnTimer < 1)
        {
            dead = false;
            GameManager.instance.deathCamera.SetActive(false);
            GameManager.gameShell.deathScreen.SetActive(false);

            spawnPlayer();
        }
    }
}
