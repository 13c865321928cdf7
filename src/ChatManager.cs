/*
 * Shows recent chat lines in the Text children of the "Chat" object. messages and timers are
 * static parallel lists kept in step: addMessage appends to both, Update counts the timers down
 * and drops expired pairs, and refreshText redraws every slot after each change.
 */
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
        for (int i = 0; i < chatObject.transform.childCount; i++)
        {
            chatMessages[i] = chatObject.transform.GetChild(i).GetComponent<Text>();
        }
    }

    void Update()
    {
        if(messages.Count == 0)
        {
            return;
        }

        for (int i = 0; i < timers.Count; i++)
        {
            if(timers[i] < 0)
            {
                timers.RemoveAt(i);
                messages.RemoveAt(i);
                refreshText();
                continue;
            }
            timers[i] -= Time.deltaTime;
        }

    }
    	
    public static void refreshText()
    {
        foreach (Text text in chatMessages)
        {
            text.text = string.Empty;
        }
        
        int line = 0;
        // Walks messages backwards so the newest fills slot 0: with [a, b, c], the slots read c,
        // b, a and the fourth stays empty.
        for (int i = messages.Count - 1; i >= 0; i--)
        {
            chatMessages[line].text = messages[i];
            line++;
        }

    }

    public static void addMessage(string message)
    {
        // At capacity the oldest pair at index 0 is dropped first, so neither list grows past
        // chatMessages.Length.
        if (messages.Count >= chatMessages.Length)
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
