/*
 * Fires one shot per call for an automatic gun and refills the clip in one step. Damage is not
 * sent here. Each enemy player hit adds damage to WeaponControl.damageOutput and becomes lastShot,
 * and WeaponControl.Update sends the summed amount in one RPC at most every half second.
 */
using UnityEngine;

public class AutomaticWeapon : Weapon
{
	public override bool fire() {
		if (clipAmmo < 1 && ammo > 0) {
			GameManager.gameShell.localPlayer.GetComponent<WeaponControl>().reload();
			return false;
		}
		if (clipAmmo < 1) {
			return false;
		}

		Vector3 direction = GameManager.gameShell.localCamera.forward;
		// Spread comes from the crosshair's factor, not from this weapon's recoil; recoil is
		// passed to crosshair.add after the shot.
		direction.x += Random.Range(-GameManager.crosshair.factor / 200, GameManager.crosshair.factor / 200);
		direction.y += Random.Range(-GameManager.crosshair.factor / 200, GameManager.crosshair.factor / 200);
		direction.z += Random.Range(-GameManager.crosshair.factor / 200, GameManager.crosshair.factor / 200);
		Ray ray = new Ray(GameManager.gameShell.localCamera.transform.position, direction);

		Transform shootObject;
		Vector3 shootHit;
		shootObject = FindClosestHitObject(ray, out shootHit, (int) range);
		if (shootObject != null && shootObject.GetComponent<Health>() != null) {
			if (shootObject.GetComponent<Health>().team != GameManager.gameShell.playerTeam) {
				if (shootObject.tag.Equals("Player")) {

					WeaponControl control = GameManager.gameShell.localPlayer.GetComponent<WeaponControl>();
					// lastShot is overwritten on every hit, so damage summed from several players
					// before a flush all goes to the one hit last.
					control.lastShot = shootObject.GetComponent<PhotonView>();
					control.damageOutput += (int) damage;
					shootObject.GetComponent<Health>().redTimer = 0;
				}
			} else {
				GameManager.sendMessage("You cannot shoot teammates.");
			}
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
