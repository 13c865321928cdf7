/*
 * Spreads four crosshair lines outward from the centre by minimum plus factor, then lets them
 * settle back. set and add widen factor and start a 0.1-second cooldown; once that cooldown has
 * run out, Update shrinks factor toward zero at 100 units per second and repositions the lines at
 * each step.
 */
using UnityEngine;

public class Crosshair : MonoBehaviour {

    public float factor = 0f;
    public float cooldown = 0f;
    public int minimum = 20;
    RectTransform[] lines = new RectTransform[4];

	void Start () 
    {
        lines[0] = GameObject.Find("L0").transform.GetComponent<RectTransform>();
        lines[1] = GameObject.Find("L1").transform.GetComponent<RectTransform>();
        lines[2] = GameObject.Find("L2").transform.GetComponent<RectTransform>();
        lines[3] = GameObject.Find("L3").transform.GetComponent<RectTransform>();

        set(minimum);
	}

    public void set(float num)
    {
        // Only widens: a num at or below the current factor changes nothing.
        if(num > factor)
        {
            factor = num;
            cooldown = 0.1f;

            lines[0].localPosition = new Vector3(0,minimum + factor, 0);
            lines[1].localPosition = new Vector3(minimum + factor, 0, 0);
            lines[2].localPosition = new Vector3(0, -minimum - factor, 0);
            lines[3].localPosition = new Vector3(-minimum - factor, 0, 0);
        }
    }

    public void add(float num)
    {
        // Growth stops short of 80; a step that would reach 80 is dropped entirely rather than
        // clamped.
        if (factor + num < 80)
        {
            factor += num;
            cooldown = 0.1f;

            lines[0].localPosition = new Vector3(0, minimum + factor, 0);
            lines[1].localPosition = new Vector3(minimum + factor, 0, 0);
            lines[2].localPosition = new Vector3(0, -minimum - factor, 0);
            lines[3].localPosition = new Vector3(-minimum - factor, 0, 0);
        }
    }

	void Update () 
    {
        if (cooldown > 0f)
        {
            cooldown -= Time.deltaTime;
        }

        if (factor > 0.0 && cooldown < 0f)
        {
            // Example: a factor of 50 returns to 0 in 0.5 seconds, which leaves the lines at
            // minimum.
            factor = Mathf.Max(factor - Time.deltaTime * 100f, 0f);

            lines[0].localPosition = new Vector3(0, minimum + factor, 0);
            lines[1].localPosition = new Vector3(minimum + factor, 0, 0);
            lines[2].localPosition = new Vector3(0, -minimum - factor , 0);
            lines[3].localPosition = new Vector3(-minimum - factor, 0, 0);
        }
	}
}
