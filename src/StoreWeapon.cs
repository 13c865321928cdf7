using UnityEngine;

public class StoreWeapon : StoreItem
{
    public float damage;
    public float accuracy;
    public float fireRate;
    public float range;

    /// <summary>
    /// Unity runs this Start instead of StoreItem's, so weapons never fill subItems from a child.
    /// </summary>
    void Awake()
    {
        name = this.transform.name;
    }

    void Start()
    {
        name = this.transform.name;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
