/*
 * Coin or XP store booster holding cost, amount, icon and text; Awake copies its transform's name.
 */
using UnityEngine;

public class StoreBooster : StoreItem
{
    public float realCost;

    public BoosterType boosterType;

    public enum BoosterType
    {
        Coin, XP
    }

    public int value;

    public Sprite icon;

    public string extra;

    void Awake()
    {
        name = transform.name;
    }

	void Update ()
    {
    }
}
