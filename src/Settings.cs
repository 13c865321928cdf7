/*
 * Holds the game's version string as a public static field.
 */
using UnityEngine;

public class Settings : MonoBehaviour
{
    public static string VERSION = "2.0.11";
}
