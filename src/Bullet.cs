/*
 * Moves the bullet along its negative right axis for about one second after shoot resets its
 * timer, then marks it ended.
 */
using UnityEngine;

public class Bullet : MonoBehaviour {
    public float time = 0;
    public bool firstStart = false;
    public bool ended = false;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (time <= 1)
        {
            // The step is 2 units per frame, not per second, so the distance travelled depends on
            // frame rate.
            transform.position += (-transform.right * 2);
            time += Time.deltaTime;
        }
        if (time >= 1 && !ended)
        {
            ended = true;
        }
	}

    public void shoot()
    {
        time = 0;
        ended = false;
    }
}
