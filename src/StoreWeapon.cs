/*
 * Store item adding weapon stats; Awake and Start both copy the GameObject's name into the name
 * field.
 */
using UnityEngine;

public class StoreWeapon : StoreItem
{
    public float damage;
    public float accuracy;
    public float fireRate;
    public float range;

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
