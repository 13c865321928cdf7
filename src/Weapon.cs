/*
 * Abstract base for weapons that holds their stats and does hitscan shooting. shoot scatters the
 * camera's forward direction by the crosshair spread, casts a ray, finds the nearest valid hit
 * within range, and asks the owner of a hit player to take damage through Photon. Subclasses
 * supply fire and reload.
 */
using UnityEngine;

public abstract class Weapon : MonoBehaviour {
    public bool melee;
    public float damage;
    public float cooldown;
    public int clipSize;
    public int ammo;
    public int clipAmmo;
    public int accuracy;
    public float range;
    public float reloadLength;
    public float recoil;
    public AudioClip soundEffect;
    public AudioClip reloadEffect;
    public AnimatorOverrideController controller;
    public WeaponSkin[] skins;

    public abstract bool fire();

    public abstract bool reload();

    void Awake()
    {
        skins = GetComponents<WeaponSkin>();
        print("Loaded " + skins.Length);
    }

    public void shoot()
    {
        Vector3 direction = GameManager.gameShell.localCamera.forward;
        // Each axis gets up to plus or minus factor/200; for example, a factor of 20 adds between
        // -0.1 and 0.1.
        direction.x += Random.Range(-GameManager.crosshair.factor/200f, GameManager.crosshair.factor/200f);
        direction.y += Random.Range(-GameManager.crosshair.factor/200f, GameManager.crosshair.factor/200f);
        direction.z += Random.Range(-GameManager.crosshair.factor/200f, GameManager.crosshair.factor/200f);

        Ray ray = new Ray(GameManager.gameShell.localCamera.transform.position, direction);

        Vector3 shootHit;
        Transform shootObject;
        // range is truncated to an int here, so 50.9 acts as 50.
        shootObject = FindClosestHitObject(ray, out shootHit, (int) range);
        if (shootObject != null)
        {
            if (shootObject.tag.Equals("Player"))
            {
                // The RPC goes only to the hit view's owner, where Health.takeDamage applies it,
                // and it names the local player as the shooter.
                shootObject.GetComponent<PhotonView>().RPC("takeDamage", shootObject.GetComponent<PhotonView>().owner, damage, PhotonNetwork.player.name);
            }
        }
    }

    public Transform FindClosestHitObject(Ray ray, out Vector3 hitPoint, int dist)
    {
        // RaycastAll returns hits in no set order, so the loop keeps the nearest one itself.
        RaycastHit[] hits = Physics.RaycastAll(ray);
        Transform closestHit = null;
        float distance = 0;
        hitPoint = Vector3.zero;

        foreach (RaycastHit hit in hits)
        {
            if (hit.transform != transform)
            {
                if (closestHit == null || hit.distance < distance)
                {
                    // Hits on this weapon's own transform, hits beyond dist and objects on layer 2
                    // (Ignore Raycast) are skipped; if none qualify, the result is null and
                    // hitPoint stays zero.
                    if (hit.distance <= dist && hit.transform.gameObject.layer != 2)
                    {
                        // We have hit something that is:
                        // a) the first thing we have hit (yet)
                        // b) closer than the previous closest thing
                        closestHit = hit.transform;
                        distance = hit.distance;
                        hitPoint = hit.point;
                    }
                }
            }
        }

        return closestHit;
    }
}
