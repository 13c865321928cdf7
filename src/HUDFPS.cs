/*
 * Shows an averaged frame rate in the "FPS" text and recolours it by speed.
 */
using UnityEngine;

public class HUDFPS : MonoBehaviour
{
    public float updateInterval = 0.5f;

    private float accum;
    private int frames;
    private float timeleft;
    private UnityEngine.UI.Text guiText;

    void Start()
    {
        timeleft = updateInterval;
        guiText = GameObject.Find("FPS").GetComponent<UnityEngine.UI.Text>();
    }

    void Update()
    {
        timeleft -= Time.deltaTime;
        // Sums the per-frame rates, scaled by timeScale; 30 frames at 60 each over 0.5 seconds
        // average to 60.00.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        if (timeleft <= 0.0)
        {
            float fps = accum / frames;
            string text = string.Format("{0:F2} FPS", fps);
            guiText.text = text;

            // Under 10 is red, 10 up to 30 is yellow, and 30 or above is green.
            if (fps < 10)
            {
                guiText.color = Color.red;
            }
            else
                if (fps < 30)
                {
                    guiText.color = Color.yellow;
                }
                else
                {
                    guiText.color = Color.green;
                }
            // Resetting all three values starts a fresh averaging window.
            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }
    }
}
