/*
 * Static UI helpers: one message box that is shown at once or queued for later, lookup of a scene
 * Text by object name, and conversion from an RGB integer to a color. The instance is set in Start
 * and must exist before showMessage is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class Util : MonoBehaviour {
    public static Util instance;
    public GameObject messageBox;
    public static string nextMessage = string.Empty;

    void Start()
    {
        instance = this;
    }

    public static void showMessage(string text)
    {
        instance.messageBox.SetActive(true);
        instance.messageBox.transform.GetChild(1).GetComponent<Text>().text = text;
    }

    public static void scheduleMessage(string text)
    {
        // Only one message can be pending, and a later call replaces it until processMessage shows
        // and clears it.
        nextMessage = text;
    }

    public static void processMessage()
    {
        if (!nextMessage.Equals(string.Empty))
        {
            showMessage(nextMessage);
            nextMessage = string.Empty;
        }
    }

    public static Text getText(string name)
    {
        return GameObject.Find(name).GetComponent<Text>();
    }

    public static Color32 convertHex(int HexVal)
    {
        // For example, 0xFF8000 gives R 255, G 128, B 0; bits above the low 24 are ignored and
        // alpha is always 255.
        byte R = (byte)((HexVal >> 16) & 0xFF);
        byte G = (byte)((HexVal >> 8) & 0xFF);
        byte B = (byte)((HexVal) & 0xFF);
        return new Color32(R, G, B, 255);
    }
}
