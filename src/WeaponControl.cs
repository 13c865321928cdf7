/*
 * Runs a player's two-weapon loadout: showing the active gun model under the right arm, firing,
 * reloading, switching, scoping, ground pickups and the ammo slots in the UI. The owning client
 * loads the loadout, broadcasts it with setWeapons and leaves ammo and hits to the Weapon
 * component. Other clients only replay shot effects while isFiring is set. One countdown, timer,
 * gates firing, reloading and switching.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class WeaponControl : MonoBehaviour {
	//Weapons
	public string[] weapons = new string[2];
	public string[] skins = new string[2];
	public Weapon currentWeapon;
	public string currentWeaponName;
	public int weaponIndex;
	//Objects
	private Transform gunTransform;
	private AudioSource sound;
	//Shooting
	public bool scoped;
	/// <summary>
	/// Counts down by frame time in Update. It is set to the cooldown by fire, to reloadLength by
	/// reload and to 0.85 s by a switch.
	/// </summary>
	private float timer;
	/// <summary>
	/// On the owner it follows the fire button near the end of each cooldown. On another client's
	/// copy, a true value makes Update replay the shot.
	/// </summary>
	public bool isFiring;
	//Reloading
	public bool reloading;
	//Effects
	public Texture[] muzzleFlashes;
	//Optimizations
	private PhotonView photonView;
	private float rayTimer;
	private float rayRefresh = 0.5f;
	//Picking up
	public bool nearWeapon;
	public Transform groundWeapon; 
	//Killing & dying
	public PhotonView lastShot;
	/// <summary>
	/// Damage summed from automatic-weapon hits on lastShot; Update sends it and clears it.
	/// </summary>
	public int damageOutput;
	public float damageTimer;
	
	public Bullet bullet;

	/// <summary>
	/// When devMode is off, the owner loads the saved loadout; when it is on, the existing arrays
	/// are kept. The owner also shows the gun, sets the crosshair, slots and skin, and tells other
	/// clients with setWeapons. Every copy finds the head AudioSource used for shot sounds.
	/// </summary>
	void Start() {
		photonView = GetComponent<PhotonView>();
		if(photonView.isMine) {
			if (!GameManager.instance.devMode) {
				// Spaces are stripped so the saved names match the names of the weapon child
				// objects.
				weapons = new string[] { Saving.getValue ("primary").Replace(" ", string.Empty), Saving.getValue ("secondary").Replace(" ", string.Empty) };
				skins = new string[] { Saving.getValue ("primarySkin").Replace(" ", string.Empty), Saving.getValue ("secondarySkin").Replace(" ", string.Empty) };
			}
			currentWeaponName = weapons[weaponIndex];
			// The same bone path is used in setWeapons, switchWeapon and getWeapon, so a rig
			// change must update all four places.
			gunTransform = transform.FindChild("Body").GetChild(0).GetChild(0).GetChild(0).FindChild("armUpper_R").GetChild(0).GetChild(0).FindChild(currentWeaponName);
			gunTransform.gameObject.SetActive(true);
			currentWeapon = gunTransform.GetComponent<Weapon>();

			if (currentWeapon is SemiAutomaticSniper) {
				GameManager.gameShell.scopeBtn.SetActive(true);
			}

			GameManager.crosshair.minimum = currentWeapon.accuracy;
			GameManager.crosshair.set(currentWeapon.accuracy);
			updateSlots();
			applySkin();

			// Updates weapon on network
			GameManager.gameShell.localPlayer.GetComponent<PhotonView>().RPC("setWeapons", PhotonTargets.Others, weapons, skins, weaponIndex);
			GetComponent<Animator>().runtimeAnimatorController = currentWeapon.controller;
		}
		sound = transform.FindChild("Body").GetChild(0).GetChild(0).GetChild(0).FindChild("head").GetComponent<AudioSource>();
	}

	void Update() {
		if (GameManager.gameShell == null)
			return;
		if (!GameManager.gameShell.inProgress)
			return;
		if (photonView.isMine) {
			// With damage pending once the timer is negative, it sends one RPC and waits 0.5 s.
			// With nothing pending, the timer stays negative, so the next hit goes out on the
			// following frame.
			if (damageTimer < 0) {
				if (damageOutput > 0) {
					lastShot.RPC("takeDamage", lastShot.owner, (float)damageOutput, PhotonNetwork.player.name);
					damageOutput = 0;
					damageTimer = 0.5f;
				}
			} else
				damageTimer -= Time.deltaTime;

			if (nearWeapon) {
				// Raycasts at most every rayRefresh seconds, up to 20 units. Aiming at a
				// Weapon-tagged object shows its cleaned-up name and stores it in groundWeapon.
				if (rayTimer < 0) {
					Vector3 direction = GameManager.gameShell.localCamera.forward;
					Ray ray = new Ray(GameManager.gameShell.localCamera.transform.position, direction);
					
					Transform shootObject;
					Vector3 shootHit;
					shootObject = FindClosestHitObject(ray, out shootHit, 20);
					if (shootObject != null && shootObject.CompareTag("Weapon")) {
						GameManager.gameShell.pickupText.gameObject.SetActive(true);
						GameManager.gameShell.pickupText.text = "Pickup " + shootObject.name.Replace("_", " ").Replace("obj", string.Empty).Replace("(Clone)", string.Empty);
						groundWeapon = shootObject;
					} else {
						GameManager.gameShell.pickupText.text = string.Empty;
						GameManager.gameShell.pickupText.gameObject.SetActive(false);
						groundWeapon = null;
					}

					rayTimer = rayRefresh;
				} else
					rayTimer -= Time.deltaTime;
			} else {
				GameManager.gameShell.pickupText.text = string.Empty;
				GameManager.gameShell.pickupText.gameObject.SetActive(false);
			}
		} 
		
		// Keeps the one-shell shotgun reload going: each time the reload timer runs out, another
		// shell is loaded.
		if (timer < 0 && reloading) {
			reload();
		}
		
		// isFiring is refreshed only once timer is under a fifth of the cooldown; with a 0.5 s
		// cooldown, that is the last 0.1 s.
		if (photonView.isMine && timer < currentWeapon.cooldown * 0.2f) {
			if (GameManager.fireButton.isFiring && currentWeapon.clipAmmo > 0) {
				isFiring = true;
			} else {
				isFiring = false;
			}
		}
		
		if (!photonView.isMine && isFiring) 
			fire();
		
		timer -= Time.deltaTime;
	}
	
	/// <summary>
	/// Entering or leaving a Weapon-tagged trigger turns the pickup raycast in Update on or off.
	/// </summary>
	void OnTriggerEnter(Collider other) {
		if (other.transform.CompareTag("Weapon"))
			nearWeapon = true;
	}
	
	void OnTriggerExit(Collider other) {
		if (other.transform.CompareTag("Weapon"))
			nearWeapon = false;
	}

	/// <summary>
	/// Moves to the next slot and wraps; with two weapons, 0 goes to 1 and 1 goes back to 0.
	/// </summary>
	public void switchWeapon() {
		if (weaponIndex == weapons.Length - 1) {
			switchWeapon(0);
		} else {
			switchWeapon(weaponIndex + 1);
		}
	}

	/// <summary>
	/// Ignores a loadout whose index is out of range, which has fewer skins than weapons, or whose
	/// chosen child lacks a Weapon. All gun models are hidden, and weaponIndex is set to -1 so that
	/// switchWeapon shows the chosen gun rather than reloading it or disabling an old one.
	/// </summary>
	[PunRPC]
	public void setWeapons(string[] weapons, string[] skins, int index) {
		if (weapons == null || skins == null || skins.Length < weapons.Length || index < 0 || index >= weapons.Length || weapons[index] == null)
			return;
		Transform parent = transform.FindChild("Body").GetChild(0).GetChild(0).GetChild(0).FindChild("armUpper_R").GetChild(0).GetChild(0);
		Transform target = parent.FindChild(weapons[index].TrimEnd());
		if (target == null || target.GetComponent<Weapon>() == null)
			return;
		this.weapons = weapons;
		this.skins = skins;
		for (int i = 0; i < parent.childCount; i++) {
			parent.GetChild(i).gameObject.SetActive(false);
		}
		weaponIndex = -1;
		switchWeapon(index);
	}

	/// <summary>
	/// Choosing the current slot reloads instead. Otherwise the old gun hides after 0.3 s and the
	/// new one appears after 0.5 s, while timer at 0.85 s blocks shots and reloads during the swap.
	/// </summary>
	[PunRPC]
	public void switchWeapon(int index) {
		if (weapons == null || index < 0 || index >= weapons.Length || weapons[index] == null)
			return;
		reloading = false;
		if (weaponIndex == index) {
			reload();
			return;
		}
		Transform target = transform.FindChild("Body").GetChild(0).GetChild(0).GetChild(0).FindChild("armUpper_R").GetChild(0).GetChild(0).FindChild(weapons[index].TrimEnd());
		if (target == null || target.GetComponent<Weapon>() == null)
			return;
		// Unscoping weapons
		if (GetComponent<PhotonView>().isMine && currentWeapon is SemiAutomaticSniper) {
			unscope();
		}
		// Disable current weapon
		if (weaponIndex != -1) {
			StartCoroutine(disableGun(gunTransform.gameObject));
		}
		// Change the weapon
		weaponIndex = index;
		currentWeaponName = weapons[index].TrimEnd();
		gunTransform = target;
		currentWeapon = gunTransform.GetComponent<Weapon>();
		if (GetComponent<PhotonView>().isMine) {
			if (currentWeapon is SemiAutomaticSniper) {
				GameManager.gameShell.scopeBtn.SetActive(true);
			} else {
				GameManager.gameShell.scopeBtn.SetActive(false);
			}
		}
		GetComponent<Animator>().runtimeAnimatorController = currentWeapon.controller;
		GetComponent<Animator>().SetTrigger("swap");
		StartCoroutine(enableGun());
		if (GetComponent<PhotonView>().isMine) {
			GameManager.crosshair.minimum = currentWeapon.accuracy;
			GameManager.crosshair.set(currentWeapon.accuracy);

			GameObject slot1 = GameObject.Find("Slot1");
			GameObject slot2 = GameObject.Find("Slot2");
			// The active slot is tinted yellow and the other grey; any index other than 0
			// highlights Slot2.
			if (weaponIndex == 0) {
				slot1.GetComponent<Image>().color = new Color(1f, 0.92f, 0f, 0.4f);
				slot2.GetComponent<Image>().color = new Color(0.8f, 0.8f, 0.8f, 0.4f);
			} else {
				slot2.GetComponent<Image>().color = new Color(1f, 0.92f, 0f, 0.4f);
				slot1.GetComponent<Image>().color = new Color(0.8f, 0.8f, 0.8f, 0.4f);
			}

			updateSlots();
		}
		timer = 0.85f;
	}
	
	private IEnumerator disableGun(GameObject obj) {
		yield return new WaitForSeconds(0.3f);
		obj.SetActive(false);
	}
	
	private IEnumerator enableGun() {
		yield return new WaitForSeconds(0.5f);
		gunTransform.gameObject.SetActive(true);
		applySkin();
	}

	/// <summary>
	/// An empty skin name keeps the default look. Otherwise each texture of the matching WeaponSkin
	/// goes to the gun child with the same index, and the tint is reset to white.
	/// </summary>
	public void applySkin() {
		if (skins[weaponIndex] != string.Empty) {
			foreach (WeaponSkin skin in currentWeapon.skins) {
				if (skin.name.Equals(skins[weaponIndex])) {
					for (int i = 0; i < skin.textures.Length; i++) {
						gunTransform.GetChild(i).GetComponent<MeshRenderer>().material.mainTexture = skin.textures[i];
						gunTransform.GetChild(i).GetComponent<MeshRenderer>().material.color = Color.white;
					}
				}
			}
		}
	}

	/// <summary>
	/// Only the sniper scopes, and calling this while scoped unscopes. Scoping switches to the
	/// weapon's Camera child, hands its Animator to TouchControl and quarters the sensitivity.
	/// </summary>
	public void scope() {
		if (currentWeapon is SemiAutomaticSniper) {
			if (scoped) {
				unscope();
			} else {
				GameManager.gameShell.scope.SetActive(true);
				GameManager.gameShell.crosshair.SetActive(false);
				currentWeapon.transform.FindChild("Camera").gameObject.SetActive(true);
				GetComponent<TouchControl>().cameraAnim = currentWeapon.transform.FindChild("Camera").gameObject.GetComponent<Animator>();
				GetComponent<TouchControl>().head.FindChild("Camera").gameObject.SetActive(false);
				scoped = true;
				GetComponent<TouchControl>().sensitivity = GetComponent<TouchControl>().sensitivity / 4f;
			}
		}
	} 

	/// <summary>
	/// The early return keeps the sensitivity from being multiplied by 4 a second time, so scope
	/// and unscope stay balanced.
	/// </summary>
	public void unscope() {
		if (!scoped) {
			return;
		}
		GameManager.gameShell.scope.SetActive(false);
		GameManager.gameShell.crosshair.SetActive(true);
		GetComponent<TouchControl>().head.FindChild("Camera").gameObject.SetActive(true);
		GetComponent<TouchControl>().cameraAnim = GetComponent<TouchControl>().head.FindChild("Camera").GetComponent<Animator>();
		currentWeapon.transform.FindChild("Camera").gameObject.SetActive(false);
		scoped = false;
		GetComponent<TouchControl>().sensitivity = GetComponent<TouchControl>().sensitivity * 4f;
	}

	/// <summary>
	/// On the owner, effects, cooldown and the slot redraw happen only if the Weapon reports a
	/// shot. On other clients, only the effects play; ammo and damage stay with the owner.
	/// </summary>
	public void fire() {
		if (timer < 0) {
			if (photonView.isMine) {
				if (currentWeapon.fire()) {
					GetComponent<Animator>().SetTrigger("shoot");
					sound.Stop();
					sound.PlayOneShot(currentWeapon.soundEffect);
					StartCoroutine(muzzleFlash());
					timer = currentWeapon.cooldown;
					updateSlots();
					isFiring = true;
				}
			} else {
				// And idiot-"proof" way of keeping sound from playing multiple times.
				GetComponent<Animator>().SetTrigger("shoot");
				sound.Stop();
				sound.PlayOneShot(currentWeapon.soundEffect);
				StartCoroutine(muzzleFlash());
				timer = currentWeapon.cooldown;
			}
		}
	}
	
	/// <summary>
	/// The Weapon's reload is checked last, so ammo moves only once timer is done and the clip is
	/// not full. Example: a one-shell shotgun clip of 6 holding 4 goes to 5 and sets reloading;
	/// Update's next call fills it to 6, and the check below clears reloading in that same call.
	/// </summary>
	public void reload() {
		if (timer < 0 && currentWeapon.clipAmmo != currentWeapon.clipSize && currentWeapon.reload()) {
			// Check for scoped
			if (currentWeapon is SemiAutomaticSniper) {
				unscope();
			}
			if (currentWeapon is SemiAutomaticShotgun) {
				reloading = true;
			}
			GetComponent<Animator>().SetTrigger("reload");
			sound.PlayOneShot(currentWeapon.reloadEffect);
			timer = currentWeapon.reloadLength;
			updateSlots();
		}

		if (currentWeapon.clipAmmo == currentWeapon.clipSize && currentWeapon is SemiAutomaticShotgun)
			reloading = false;
	}
	
	public Weapon getWeapon(string name) {
		return transform.FindChild("Body").GetChild(0).GetChild(0).GetChild(0).FindChild("armUpper_R").GetChild(0).GetChild(0).FindChild(name).GetComponent<Weapon>();
	}
	
	/// <summary>
	/// Draws both slots as clipAmmo/ammo, in red when both are zero, with an icon loaded from
	/// Resources by the weapon's name without spaces.
	/// </summary>
	public void updateSlots() {
		// Slot 1
		GameObject slot1 = GameObject.Find("Slot1");
		Weapon weapon1 = getWeapon(weapons[0].TrimEnd());
		slot1.transform.GetChild(0).GetComponent<Text>().color = Color.white;
		if (weapon1.clipAmmo == 0 && weapon1.ammo == 0) {
			slot1.transform.GetChild(0).GetComponent<Text>().color = Color.red;
		}
		slot1.transform.GetChild(0).GetComponent<Text>().text = weapon1.clipAmmo + "/" + weapon1.ammo;
		
		slot1.transform.GetChild(1).GetComponent<Image>().sprite = Resources.Load<Sprite>(weapon1.name.Replace(" ", string.Empty));
		slot1.transform.GetChild(2).GetComponent<Text>().text = weapon1.name;
		
		// Slot 2
		GameObject slot2 = GameObject.Find("Slot2");
		Weapon weapon2 = getWeapon(weapons[1].TrimEnd());
		slot2.transform.GetChild(0).GetComponent<Text>().color = Color.white;
		if (weapon2.clipAmmo == 0 && weapon2.ammo == 0) {
			slot2.transform.GetChild(0).GetComponent<Text>().color = Color.red;
		}
		slot2.transform.GetChild(0).GetComponent<Text>().text = weapon2.clipAmmo + "/" + weapon2.ammo;
		
		slot2.transform.GetChild(1).GetComponent<Image>().sprite = Resources.Load<Sprite>(weapon2.name.Replace(" ", string.Empty));
		slot2.transform.GetChild(2).GetComponent<Text>().text = weapon2.name;
	}
	
	/// <summary>
	/// The int overload of Random.Range excludes its upper bound, so any index of muzzleFlashes can
	/// be picked; the flash shows for 0.07 s.
	/// </summary>
	private IEnumerator muzzleFlash() {
		gunTransform.FindChild("MuzzleFlash").FindChild("Cube").GetComponent<MeshRenderer>().material.mainTexture = muzzleFlashes[Random.Range(0, muzzleFlashes.Length)];
		gunTransform.FindChild("MuzzleFlash").FindChild("Cube").GetComponent<MeshRenderer>().enabled = true;
		gunTransform.FindChild("MuzzleFlash").FindChild("Light").GetComponent<Light>().enabled = true;
		yield return new WaitForSeconds(0.07f);
		gunTransform.FindChild("MuzzleFlash").FindChild("Cube").GetComponent<MeshRenderer>().enabled = false;
		gunTransform.FindChild("MuzzleFlash").FindChild("Light").GetComponent<Light>().enabled = false;
	}
	
	/// <summary>
	/// RaycastAll returns hits in no set order, so the loop keeps the nearest hit within dist and
	/// skips this object's own transform. Example: hits at 30, 12 and 8, with 8 on this transform
	/// and dist 20, return the one at 12. With no such hit, the result is null and hitPoint stays
	/// zero.
	/// </summary>
	public Transform FindClosestHitObject (Ray ray, out Vector3 hitPoint, int dist) {
		RaycastHit[] hits = Physics.RaycastAll(ray);
		Transform closestHit = null;
		float distance = 0;
		hitPoint = Vector3.zero;
		foreach (RaycastHit hit in hits) {
			if (hit.transform != this.transform && (closestHit == null || hit.distance < distance)) {
				if (hit.distance <= dist) {
					// This is the closest hit
					closestHit = hit.transform;
					distance = hit.distance;
					hitPoint = hit.point;
				}
			}
		}
		
		return closestHit;
	}
}
