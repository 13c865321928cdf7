using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Gathers the store's items for Saving: each weapon's StoreWeapon and the characters on Skins.
/// The store outlives scene loads, since the game scene saves too, and only one store lives at a time.
/// </summary>
public class StoreManager : MonoBehaviour
{
    public static StoreManager instance;
    public static List<StoreItem> storeItems = new List<StoreItem>();
    public static List<StoreItem> ownedWeapons = new List<StoreItem>();

    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        storeItems.Clear();
        for (int i = 0; i < transform.childCount; i++)
        {
            storeItems.AddRange(transform.GetChild(i).GetComponents<StoreItem>());
        }
    }
}
