/*
 * Plays footstep clips while the walk countdown is positive, and offers terrain helpers that find
 * the dominant splat texture at a point. FootstepSound loads numbered clips from Resources. The
 * texture field picks an entry in the list, where 0 is concrete and 1 is dirt because of the order
 * in Start. SaveValue pairs a key with a value and prints them as key=value.
 */
using UnityEngine;
using System.Collections.Generic;

public class SaveValue
{
	public string key;
	public string value;
	
	public SaveValue (string key, string value)
	{
		this.key = key;
		this.value = value;
	}
	
	public override string ToString ()
	{
		return (key + "=" + value);
	}
}

public class FootstepSound 
{
	public string id;
	public AudioClip[] sounds;
	
	public FootstepSound (string id, int count)
	{
		this.id = id;
		sounds = new AudioClip[count];
		for (int i = 0; i < count; i++)
		{
			// For id "dirt" and count 6, this loads dirt0 through dirt5.
			sounds[i] = (AudioClip) Resources.Load(id + "" + i);
		}
	}
}

public class Footsteps : MonoBehaviour {
	List<FootstepSound> footsteps = new List<FootstepSound>();
	
	private AudioSource audio;
	private PhotonView photonView;
	private float timer;
	public	float walk;
	private float	rayTimer;
	private	int last;
	public	int texture;
	private bool	onTerrain;

	void Start () 
	{
		footsteps.Add (new FootstepSound ("concrete", 7));
		footsteps.Add (new FootstepSound ("dirt", 6));
		audio = GetComponent<AudioSource>();
		photonView = GetComponent<PhotonView>();
	}
	
	void Update ()
	{
		// Walk drops by the frame time every frame below, so a caller must keep raising it above
		// zero for steps to continue.
		if (walk > 0)
		{
			if (timer < 0)
			{
				int rnd = Random.Range (0, footsteps[texture].sounds.Length);
				// The roll repeats until the clip differs from the last one played, so the same
				// sound is not heard twice in a row.
				while (rnd == last)
					rnd = Random.Range (0, footsteps[texture].sounds.Length);
				
				audio.clip = footsteps[texture].sounds[rnd];
				audio.Play();
				// While walking, this gives one step every 0.4 seconds.
				timer = 0.4f;
				last = rnd;
			}
			else
				timer -= Time.deltaTime;
		}
		
		walk -= Time.deltaTime;
	}	
	
	public static float[] GetTextureMix(Vector3 worldPos)
	{
		Terrain ter = Terrain.activeTerrain;
		
		TerrainData terrainData = ter.terrainData;
		Vector3 pos = ter.transform.position;
		// calculate which splat map cell the worldPos falls within (ignoring y)
		int mapX = (int)(((worldPos.x - pos.x) / terrainData.size.x) * terrainData.alphamapWidth);
		int mapZ = (int)(((worldPos.z - pos.z) / terrainData.size.z) * terrainData.alphamapHeight);
		
		// get the splat data for this cell as a 1x1xN 3d array (where N = number of textures)
		float[,,] splatmapData = terrainData.GetAlphamaps(mapX, mapZ, 1, 1);
		
		// extract the 3D array data to a 1D array:
		float[] cellMix = new float[splatmapData.GetUpperBound(2) + 1];
		
		for(int i = 0; i < cellMix.Length; ++i)
		{
			cellMix[i] = splatmapData[0, 0, i]; // get first sample from each alphamap layer
		}
		
		return cellMix;
	}
	public static int GetMainTexture(Vector3 worldPos)
	{
		float[] mix = GetTextureMix (worldPos);
		
		// A tie keeps the earlier index, and a mix that is all zeros returns 0.
		float maxMix = 0;
		int maxIndex = 0;
		
		// loop through each mix value and find the maximum
		for(int i = 0; i < mix.Length; ++i)
		{
			if(mix[i] > maxMix)
			{		
				maxIndex = i;
				maxMix = mix[i];
			}
		}
		return maxIndex;
	}
	Transform FindClosestHitObject(Ray ray, out Vector3 hitPoint, int dist)
	{
		RaycastHit[] hits = Physics.RaycastAll(ray);
		
		Transform closestHit = null;
		float distance = 0f;
		hitPoint = Vector3.zero;
		
		// Keeps the nearest hit within dist, skipping this object and anything tagged Zombie; if
		// nothing qualifies, it returns null and hitPoint stays at zero.
		foreach(RaycastHit hit in hits)
		{
			if (hit.transform.tag.Equals("Zombie"))
			   continue;
			
			if (hit.transform != transform)
			{
				if (closestHit == null || hit.distance < distance)
				{
					if (hit.distance <= dist)
					{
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
