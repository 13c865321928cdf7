// Stand-in for the local notification plug-in: prints the notification it would schedule.
using UnityEngine;

public static class LocalNotification
{
    public static void SendNotification(int id, long delay, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon)
    {
        Debug.Log("Notification " + id + " in " + delay + " s: " + title + ": " + message);
    }
}
