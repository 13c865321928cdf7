/*
 * Turns this UI button's held state into weapon fire for the local player on each frame. Automatic
 * weapon types fire on every frame the button is held. Semi-automatic types fire once per press,
 * using wasPressed to ignore a held button until it is released. isFiring reports whether fire was
 * requested this frame.
 */
using UnityEngine;

public class FireButton : UnityEngine.UI.Button {

    private bool wasPressed = false;
    public bool isFiring = false;

	void Start () 
    {
	
	}
	
	void Update () 
    {
        if (GameManager.gameShell == null)
        {
            return;
        }

        if (!GameManager.gameShell.inProgress)
        {
            return;
        }

        // The release is recorded here, before the weapon checks, so that the next press can fire
        // a semi-automatic weapon again.
        if (!IsPressed())
        {
            wasPressed = false;
        }

        if (GameManager.gameShell == null)
        {
            return;
        }

        if (GameManager.gameShell.localPlayer == null)
        {
            return;
        }
        
        if (GameManager.gameShell.localPlayer.GetComponent<WeaponControl>().currentWeapon is AutomaticWeapon || GameManager.gameShell.localPlayer.GetComponent<WeaponControl>().currentWeapon is AutomaticShotgun)
        {
            if (IsPressed())
            {
                GameManager.gameShell.localPlayer.GetComponent<WeaponControl>().fire();
                isFiring = true;
            }
            else
            {
                isFiring = false;
            }
        }

        if (GameManager.gameShell.localPlayer.GetComponent<WeaponControl>().currentWeapon is SemiAutomaticWeapon || GameManager.gameShell.localPlayer.GetComponent<WeaponControl>().currentWeapon is SemiAutomaticSniper || GameManager.gameShell.localPlayer.GetComponent<WeaponControl>().currentWeapon is SemiAutomaticShotgun)
        {
            if (IsPressed() && !wasPressed)
            {
                GameManager.gameShell.localPlayer.GetComponent<WeaponControl>().fire();
                wasPressed = true;
                // A semi-automatic shot also clears the weapon control's reloading flag.
                GameManager.gameShell.localPlayer.GetComponent<WeaponControl>().reloading = false;
                isFiring = true;
            }
            else
            {
                isFiring = false;
            }
        }
	}
}
