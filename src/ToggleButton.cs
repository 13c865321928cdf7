/*
 * Flips toggleable on and off with each toggle call, and hides it at Start when startDisabled is
 * set.
 */
using UnityEngine;

public class ToggleButton : MonoBehaviour {

    public GameObject toggleable;
    public bool startDisabled = false;

	// Use this for initialization
	void Start () {
        if (startDisabled)
        {
            toggleable.SetActive(false);
        }

	}
	
	public void toggle()
    {
        toggleable.SetActive(!toggleable.activeSelf);
    }
}
