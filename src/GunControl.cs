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
			// Timer is set to the reload length here but nothing reads it, so firing is not
			// blocked during a reload.
			timer = 1.6f;
		}

		GetComponent<Animator>().SetBool("shooting", Input.GetKey(KeyCode.Space));
		timer -= Time.deltaTime;
	}
}
