/*
 * Fires a five-pellet shotgun blast from the local camera and refills the clip in one step. Each
 * pellet gets its own random spread. Pellets that hit the same enemy player in a row are summed
 * into one takeDamage RPC to that player's owner.
 */
using UnityEngine;

public class AutomaticShotgun : Weapon
{
	public override bool fire() {
		// An empty clip with spare ammo asks WeaponControl to reload and returns false, so no shot
		// effects play. With no ammo at all, the next check also returns false.
		if (clipAmmo < 1 && ammo > 0) {
			GameManager.gameShell.localPlayer.GetComponent<WeaponControl>().reload();
			return false;
		}
		if (clipAmmo < 1) {
			return false;
		}

		Vector3 direction = GameManager.gameShell.localCamera.forward;
		int hits = 0;
		Transform lastHit = null;

		// Each pellet starts again from the camera's forward vector, so spread does not build up
		// across pellets. Example: pellets on A, A, B, B, B send A damage*2 when the first B
		// pellet lands, then send B damage*3 after the loop.
		for (int i = 0; i < 5; i++) {
			direction = GameManager.gameShell.localCamera.forward;
			direction.x += Random.Range(-recoil / 200, recoil / 200);
			direction.y += Random.Range(-recoil / 200, recoil / 200);
			direction.z += Random.Range(-recoil / 200, recoil / 200);
			Ray ray = new Ray(GameManager.gameShell.localCamera.transform.position, direction);

			Transform shootObject;
			Vector3 shootHit;
			shootObject = FindClosestHitObject(ray, out shootHit, (int) range);
			if (shootObject != null && shootObject.GetComponent<Health>() != null) {
				if (shootObject.GetComponent<Health>().team != GameManager.gameShell.playerTeam) {
					if (shootObject.tag.Equals("Player")) {
						shootObject.GetComponent<Health>().redTimer = 0;
						// A pellet on another player first sends the damage done to the last one
						if (lastHit != null && lastHit != shootObject) {
							lastHit.GetComponent<PhotonView>().RPC("takeDamage", lastHit.GetComponent<PhotonView>().owner, damage * hits, PhotonNetwork.playerName);
							hits = 0;
						}
						lastHit = shootObject;
						hits++;
					}
				} else {
					GameManager.sendMessage("You cannot shoot teammates.");
				}
			}
		}
		// Show damage done
		if (hits > 0) {
			lastHit.GetComponent<PhotonView>().RPC("takeDamage", lastHit.GetComponent<PhotonView>().owner, damage * hits, PhotonNetwork.playerName);
		}
		GameManager.crosshair.add(recoil);
		clipAmmo--;
		return true;
	}

	public override bool reload() {
		// Out of ammo
		if (ammo < 1) {
			return false;
		}
		// Final fill-up
		int need = clipSize - clipAmmo;
		if (ammo - need >= 0) {
			ammo -= need;
			clipAmmo += need;
		}
		// Too few left to fill, must reload partially (close to the end)
		else {
			clipAmmo += ammo;
			ammo = 0;
		}
		return true;
	}


}
