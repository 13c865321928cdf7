/*
 * R starts a reload animation and sound with a 1.6 second lockout, and holding Space sets the
 * animator's shooting flag only after the lockout has ended.
 */
using UnityEngine;

public class GunControl : MonoBehaviour {
	public AudioClip reloadSound;
	public AudioClip sound;

	private float timer;
	private bool shoot;

	void Start () {
	
	}

	void Update () {
		if (Input.GetKeyDown (KeyCode.R)) {
			GetComponent<Animator>().SetTrigger("reload");
			GetComponent<AudioSource>().PlayOneShot(reloadSound);
			timer = 1.6f;
		}

		GetComponent<Animator>().SetBool("shooting", Input.GetKey(KeyCode.Space) && timer <= 0);
		timer -= Time.deltaTime;
	}
}
