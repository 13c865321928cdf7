/*
 * Tracks one player's health and handles networked damage through Photon RPCs. Damage is applied
 * only on the owning client, which credits the kill and the death in player custom properties and
 * hands the death to the game manager. Update fades a red hit tint, regenerates health after five
 * seconds without damage and sets the screen blood overlay's alpha. spawnRagdoll builds the dead
 * body with the matching skin parts.
 */
using UnityEngine;
using UnityEngine.UI;
using ExitGames.Client.Photon;

public class Health : MonoBehaviour {
    public float health = 100f;
    public float maxHealth = 100f;
    private bool dead = false;
    public int team = -1;
    private Material bodyMaterial;
    /// <summary>
    /// A redTimer at or above redLength means no tint; lowering it starts a fade from red back to
    /// white.
    /// </summary>
    public float redTimer = 5f;
    private float redLength = 5f;
    private float lastDamage;
    void Start()
    {
        // Update relies on all three cached references: the view, the body material found by a
        // fixed child path, and the scene object named Blood.
        photonView = GetComponent<PhotonView>();
        bodyMaterial = transform.GetChild(0).GetChild(1).gameObject.GetComponent<SkinnedMeshRenderer>().material;
        blood = GameObject.Find("Blood").GetComponent<Image>();
    }

    private PhotonView photonView;
	void Update () {
        if (redTimer < redLength)
        {
            // Advancing at three times frame time, a tint starting from redTimer 0 reaches
            // redLength 5 in about 1.7 seconds.
            redTimer += Time.deltaTime * 3;
            // Green and blue both equal redTimer/redLength because the 255 factors cancel, so 0
            // gives pure red and 1 gives white.
            bodyMaterial.color = new Color(1f, 255f*(redTimer/redLength) / 255f, 255f * (redTimer / redLength) / 255f);
        }


        if (photonView.isMine)
        {
            // lastDamage counts down from 5 after each hit, and health regains 10 per second only
            // once it drops below zero.
            if (lastDamage < 0f)
            {
                if (health < maxHealth)
                {
                    health += Time.deltaTime*10;
                }
            }
            else
            {
                lastDamage -= Time.deltaTime;
            }
            // Overlay alpha grows with missing health; for example, health 40 gives (100 - 40) /
            // 100 = 0.6.
            blood.color = new Color(1f, 1f, 1f, (maxHealth - health) / 100f);
        }
    }

    private Image blood;
    [PunRPC]
    public void takeDamage(float damage, string shooter)
    {
        // Only the owner's copy changes health; on other clients the call does nothing.
        if (photonView.isMine)
        {
            if (shooter == null)
            {
                return;
            }
            health -= damage;
            lastDamage = 5f;
            // The dead flag stops a second lethal hit from crediting another kill and death.
            if (health <= 0f && !dead)
            {
                addKill(shooter);
                addDeath(PhotonNetwork.player.name);
                die(shooter);
                dead = true;
            }
        }
    }

    public void die(string shooter)
    {
        GameManager.gameShell.handleDeath(transform, shooter);
    }

    [PunRPC]
    public void spawnRagdoll(Vector3 target, Quaternion rotation, Vector3 direction, string skin)
    {
        GameObject rag = (GameObject) Instantiate(Resources.Load("PlayerRag"), target, rotation);
        // The ragdoll texture is loaded from Resources by the skin name followed by "Skin".
        rag.transform.GetChild(0).GetChild(1).GetComponent<SkinnedMeshRenderer>().material.mainTexture = Resources.Load<Texture>(skin + "Skin");
        Transform legs = rag.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(0);
        // Legs, torso and hat are handled alike: every child variant is hidden, then only those
        // named exactly as the skin are shown, so a part with no match stays hidden.
        for (int n = 0; n < legs.childCount; n++)
        {
            legs.GetChild(n).gameObject.SetActive(false);
        }
        for (int n = 0; n < legs.childCount; n++)
        {
            if (legs.GetChild(n).name.Equals(skin))
            {
                legs.GetChild(n).gameObject.SetActive(true);
            }
        }

        Transform torso = rag.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(1);
        for (int n = 0; n < torso.childCount; n++)
        {
            torso.GetChild(n).gameObject.SetActive(false);
        }
        for (int n = 0; n < torso.childCount; n++)
        {
            if (torso.GetChild(n).name.Equals(skin))
            {
                torso.GetChild(n).gameObject.SetActive(true);
            }
        }

        Transform hat = rag.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).GetChild(4).GetChild(0);
        for (int n = 0; n < hat.childCount; n++)
		{
                hat.GetChild(n).gameObject.SetActive(false);
        }
        for (int n = 0; n < hat.childCount; n++)
        {
            if (hat.GetChild(n).name.Equals(skin))
            {
                hat.GetChild(n).gameObject.SetActive(true);
            }
        }

        // The head gets an impulse of the given direction times 5000, and the ragdoll is destroyed
        // after 20 seconds.
        rag.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(0).FindChild("head").GetComponent<Rigidbody>().AddForce(direction*5000f);
        Destroy(rag, 20f);
        GameManager.gameShell.updateScoreBars();
    }

    public void addDeath(string playerName)
    {
        foreach(PhotonPlayer pp in PhotonNetwork.playerList)
        {
            if (pp == null)
            {
                continue;
            }
            if (pp.name.Equals(playerName))
            {
                if (pp.customProperties == null)
                {
                    // A matching player without custom properties ends the whole search, not just
                    // that entry.
                    return;
                }
                Hashtable properties = pp.customProperties;
                // The updated table is passed to SetCustomProperties, so Photon shares the new
                // count with the room.
                properties["deaths"] = ((int) properties["deaths"] + 1);
                pp.SetCustomProperties(properties);
            }
        }
    }

    public void addKill(string shooter)
    {
        foreach(PhotonPlayer pp in PhotonNetwork.playerList)
        {
            if (pp == null)
            {
                continue;
            }
            if (pp.name.Equals(shooter))
            {
                if (pp.customProperties == null)
                {
                    return;
                }
                Hashtable properties = pp.customProperties;
                properties["kills"] = ((int )properties["kills"]+1);
                pp.SetCustomProperties(properties);
                if (photonView == null)
                {
                    return;
                }
                // The shooter gets 10 XP through an RPC sent only to them, and every client gets a
                // message naming the local player, who is the victim because this runs on the
                // owner.
                photonView.RPC("addXP", pp, 10);
                photonView.RPC("sendMessage", PhotonTargets.All, shooter + " killed " + PhotonNetwork.playerName);
            }
        }
    }
}
