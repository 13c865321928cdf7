using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ChatManager : MonoBehaviour {

    private static Text[] chatMessages = new Text[4];
    private static List<float> timers = new List<float>();
    private static List<string> messages = new List<string>();

    void Start()
    {
        GameObject chatObject = GameObject.Find("Chat");
        for (int c = 0; c < chatObject.transform.childCount; c++)
        {
            chatMessages[c] = chatObject.transform.GetChild(c).GetComponent<Text>();
        }
    }

    void Update()
    {
        if(messages.Count == 0)
        {
            return;
        }

        for (int g = 0; g < timers.Count; g++)
        {
            if(timers[g] < 0)
            {
                timers.RemoveAt(g);
                messages.RemoveAt(g);
                refreshText();
                continue;
            }
            timers[g] -= Time.deltaTime;
        }

    }
    	
    public static void refreshText()
    {
        foreach (Text text in chatMessages)
        {
            text.text = string.Empty;
        }
        
        int h = 0;
        for (int g = messages.Count - 1; g >= 0; g--)
        {
            chatMessages[h].text = messages[g];
            h++;
        }

    }

    public static void addMessage(string message)
    {
        if (messages.Count >= 4)
        {
            messages.RemoveAt(0);
            timers.RemoveAt(0);
            messages.Add(message);
        }
        else
        {
            messages.Add(message);

        }
        timers.Add(5.0f);
        refreshText();
    }

}
