/*
 * Store entry data (name, cost, type, owned); on Start, only the StoreItem components on the first
 * child object become its sub-items.
 */
using UnityEngine;

public class StoreItem : MonoBehaviour
{
    public string name;
    public int cost;
    public string type;
    public bool owned;
    public StoreItem[] subItems;

    void Start()
    {
        if (this.transform.childCount > 0)
        {
            subItems = this.transform.GetChild(0).GetComponents<StoreItem>();
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
