/*
 * Turns this object every frame to face target while target is set.
 */
using UnityEngine;

public class DeathCamera : MonoBehaviour {

    public Transform target;

	void Start () 
    {
	
	}
	
	void Update () 
    {
        if (target != null)
        {
            transform.LookAt(target);
        }
    }
}
