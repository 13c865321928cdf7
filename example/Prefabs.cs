// The host example's prefabs, registered with the engine stand-in: the avatar, the weapons and their pickups, the ragdoll, the scoreboard slot.
using System;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Registers with EngineHost a builder for each networked prefab the scripts spawn, plus fourteen
/// audio clips; each builder call makes a fresh object tree in code. Avatar builds both the
/// playable avatar and its ragdoll on one skeleton, and only the playable one gets the camera, the
/// guns under the right hand and its scripts. Weapon turns one row of the Weapons table into an
/// inactive gun. Pickup builds the dropped form, registered under the weapon name plus _obj, which
/// Host's drop command spawns.
/// </summary>
static class Prefabs
{
    /// <summary>Turns a camera's forward (+z) to the avatar's front, its local -x, as the scripts take it, so
    /// that tilting the chest about its z axis pitches the view.</summary>
    static readonly Quaternion Front = Quaternion.Euler(0, -90, 0);
    /// <summary>
    /// Order matters: Host gives the first as a joining player's skin, and each avatar gets one
    /// child per entry under hats, vests and gloves.
    /// </summary>
    public static readonly string[] Skins = { "Private", "Anarchist" };

    /// <summary>Name, weapon class, damage, cooldown, clip size, reserve, accuracy, range, reload length, recoil.</summary>
    static readonly object[][] Weapons =
    {
        new object[] { "FNSCAR", typeof(AutomaticWeapon), 25f, 0.1f, 30, 90, 10, 100f, 2f, 4f },
        new object[] { "Glock", typeof(SemiAutomaticWeapon), 20f, 0.2f, 12, 36, 15, 60f, 1.5f, 6f },
        new object[] { "Barrett", typeof(SemiAutomaticSniper), 90f, 1.2f, 5, 15, 40, 300f, 3f, 20f },
        new object[] { "Remington", typeof(SemiAutomaticShotgun), 12f, 0.8f, 6, 24, 30, 30f, 0.6f, 15f },
        new object[] { "AA12", typeof(AutomaticShotgun), 8f, 0.3f, 8, 32, 30, 30f, 2.5f, 10f },
    };

    public static void Register()
    {
        EngineHost.RegisterPrefab("Player v2", () => Avatar(false));
        EngineHost.RegisterPrefab("PlayerRag", () => Avatar(true));
        foreach (object[] w in Weapons)
        {
            // Each foreach pass has its own w, so every factory builds its own weapon's pickup,
            // such as FNSCAR_obj.
            EngineHost.RegisterPrefab(w[0] + "_obj", () => Pickup((string)w[0]));
        }
        EngineHost.RegisterPrefab("Slot", () =>
        {
            GameObject slot = Obj("Slot", null, typeof(RectTransform));
            Label("Name", slot.transform);
            Label("Kills", slot.transform);
            Label("Deaths", slot.transform);
            Picture("Rank", slot.transform);
            return slot;
        });
        for (int i = 0; i < 7; i++)
        {
            // Seven clips per surface, concrete0 to concrete6 and dirt0 to dirt6.
            EngineHost.RegisterAsset("concrete" + i, new AudioClip { name = "concrete" + i });
            EngineHost.RegisterAsset("dirt" + i, new AudioClip { name = "dirt" + i });
        }
    }

    /// <summary>
    /// Body (Armature/hips/chest, Mesh), Nametag. The chest holds the hats, vests, head, left arm and right
    /// arm, whose first child leads to the hand with the weapons and whose second holds the gloves.
    /// </summary>
    static GameObject Avatar(bool rag)
    {
        GameObject root = new GameObject(rag ? "PlayerRag" : "Player v2");
        Transform body = Obj("Body", root.transform).transform;
        // Hips 1 above the root, chest 0.3 above the hips, head 0.4 above the chest: the head sits
        // 1.7 up.
        Transform hips = At(Obj("hips", Obj("Armature", body).transform), 0, 1, 0).transform;
        Transform chest = At(Obj("chest", hips), 0, 0.3f, 0).transform;
        Obj("Mesh", body, typeof(SkinnedMeshRenderer));
        Transform hats = Obj("Hats", chest).transform;
        Transform vests = Obj("Vests", chest).transform;
        GameObject head = At(Obj("head", chest), 0, 0.4f, 0);
        Obj("armUpper_L", chest);
        Transform armRight = Obj("armUpper_R", chest).transform;
        Transform gloves;
        // The ragdoll keeps only the skeleton, mesh and clothing plus a Rigidbody on the head: no
        // hand, guns, nametag, tag, PhotonView or scripts, and Gloves is the right arm's only
        // child.
        if (rag)
        {
            head.AddComponent<Rigidbody>();
            gloves = Obj("Gloves", armRight).transform;
        }
        else
        {
            head.AddComponent<AudioSource>();
            // Starts inactive, turned by Front.
            Inactive(Obj("Camera", head.transform, typeof(Animator))).transform.localRotation = Front;
            // armLower_R is made before Gloves, so it is the arm's first child and Gloves its
            // second.
            Transform hand = Obj("hand_R", Obj("armLower_R", armRight).transform).transform;
            gloves = Obj("Gloves", armRight).transform;
            // Every gun in the table goes under the hand, all inactive, though WeaponControl
            // starts with only FNSCAR and Glock.
            foreach (object[] w in Weapons)
            {
                Weapon(hand, w);
            }
            Obj("Nametag", root.transform, typeof(TextMesh));
            root.tag = "Player";
            root.AddComponent<PhotonView>();
            With<CharacterController>(root, c => { c.center = new Vector3(0, 1, 0); c.radius = 1; });
            root.AddComponent<Animator>();
            root.AddComponent<AudioSource>();
            root.AddComponent<Footsteps>();
            root.AddComponent<Health>();
            With<WeaponControl>(root, c =>
            {
                c.weapons = new[] { "FNSCAR", "Glock" };
                c.skins = new[] { "Stock", "Stock" };
                c.muzzleFlashes = new Texture[] { new Texture { name = "muzzle0" }, new Texture { name = "muzzle1" } };
            });
            With<TouchControl>(root, c => { c.head = head.transform; c.enabled = false; });
            root.AddComponent<NetworkPlayer>();
        }
        foreach (string skin in Skins)
        {
            Obj(skin, hats);
            Obj(skin, vests);
            Obj(skin, gloves);
        }
        return root;
    }

    static void Weapon(Transform hand, object[] w)
    {
        string name = (string)w[0];
        GameObject gun = Inactive(Obj(name, hand));
        Obj("Model", gun.transform, typeof(MeshRenderer));
        Transform flash = Obj("MuzzleFlash", gun.transform).transform;
        Obj("Cube", flash, typeof(MeshRenderer)).GetComponent<MeshRenderer>().enabled = false;
        Obj("Light", flash, typeof(Light)).GetComponent<Light>().enabled = false;
        // Added by the table's Type; the cast needs every class there to derive from Weapon.
        Weapon weapon = (Weapon)gun.AddComponent((Type)w[1]);
        // Only the sniper gets a scope camera, inactive and turned like the avatar's.
        if (weapon is SemiAutomaticSniper)
        {
            Inactive(Obj("Camera", gun.transform, typeof(Animator))).transform.localRotation = Front;
        }
        // Unboxing needs the exact boxed type: a row holding 25 instead of 25f here would throw
        // InvalidCastException.
        weapon.damage = (float)w[2];
        weapon.cooldown = (float)w[3];
        // The clip starts full: FNSCAR gets 30 in the clip and 90 in reserve.
        weapon.clipSize = weapon.clipAmmo = (int)w[4];
        weapon.ammo = (int)w[5];
        weapon.accuracy = (int)w[6];
        weapon.range = (float)w[7];
        weapon.reloadLength = (float)w[8];
        weapon.recoil = (float)w[9];
        weapon.soundEffect = new AudioClip { name = name + "Shot" };
        weapon.reloadEffect = new AudioClip { name = name + "Reload" };
        weapon.controller = new AnimatorOverrideController { name = name };
        // Every gun and every pickup gets a Stock skin whose texture is named after the weapon,
        // FNSCARStock for example.
        Stock(gun, name);
    }

    static void Stock(GameObject go, string weapon)
    {
        With<WeaponSkin>(go, s => { s.name = "Stock"; s.textures = new Texture[] { new Texture { name = weapon + "Stock" } }; });
    }

    /// <summary>A dropped weapon: tagged Weapon, a trigger the avatar walks into and looks at.</summary>
    static GameObject Pickup(string weapon)
    {
        GameObject pickup = new GameObject(weapon + "_obj");
        pickup.tag = "Weapon";
        Obj("Model", pickup.transform, typeof(MeshRenderer));
        pickup.AddComponent<PhotonView>();
        With<Collider>(pickup, c => { c.isTrigger = true; c.radius = 1; });
        Stock(pickup, weapon);
        // DroppedGun goes on last, once the view, collider and skin exist.
        pickup.AddComponent<DroppedGun>();
        return pickup;
    }
}
