/*
 * Networked pickup for a dropped weapon. The owning client destroys it across the network once it
 * has existed for more than 15 seconds. The drop RPC stores the gun's ammo counts and skin name
 * and retextures its child meshes to match.
 */
using UnityEngine;

public class DroppedGun : MonoBehaviour {
	public float	timer;
	public int		ammo;
	public int		clipAmmo;
	public string	skin;

	private PhotonView photonView;
	public WeaponSkin[] skins;

	void Awake ()
	{
		skins = GetComponents<WeaponSkin> ();
	}

	void Start () 
	{
		photonView = GetComponent<PhotonView>();
	}

	void Update ()
	{
		if (photonView.isMine)
		{
			if (timer > 15)
				PhotonNetwork.Destroy(photonView);
			else
				timer += Time.deltaTime;
		}
	}

	[PunRPC]
	public void remove ()
	{
		if (GetComponent<PhotonView>().isMine)
			PhotonNetwork.Destroy(gameObject);
	}

	[PunRPC]
	public void drop (int ammo, int clipAmmo, string skin)
	{
		this.ammo = ammo;
		this.clipAmmo = clipAmmo;
		this.skin = skin;
		applySkin (skin);
	}

	public void applySkin (string skinName)
	{
		foreach (WeaponSkin skin in skins)
		{
			if (skin.name.Equals(skinName))
			{
				// Child i takes texture i, so the skin's textures must follow the child order, and
				// there must be at least as many children as textures.
				for (int i = 0; i < skin.textures.Length; i++)
				{
					transform.GetChild(i).GetComponent<MeshRenderer>().material.mainTexture = skin.textures[i];
					transform.GetChild(i).GetComponent<MeshRenderer>().material.color = Color.white;
				}
			}
		}
	}
}
