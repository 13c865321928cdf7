/*
 * A named set of textures that applySkin matches by name.
 */
using UnityEngine;

public class WeaponSkin : MonoBehaviour {

	public string name;
	public Texture[] textures;

}
