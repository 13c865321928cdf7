// Stand-in for Unity's built-in components and assets: physics, rendering, animation and sound as plain state.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A sphere: center offset from the transform's position, and a radius.</summary>
    public class Collider : Component
    {
        public Vector3 center;
        public float radius = 0.5f;
        public bool isTrigger;

        internal Vector3 worldCenter { get { return transform.position + center; } }
    }

    /// <summary>Moves its transform; the ground is the plane y = 0, where the sphere's bottom rests.</summary>
    public class CharacterController : Collider
    {
        public bool isGrounded { get; private set; }

        public void Move(Vector3 motion)
        {
            Vector3 p = transform.position + motion;
            float lowest = radius - center.y;
            isGrounded = p.y <= lowest;
            if (isGrounded)
            {
                p.y = lowest;
            }
            transform.position = p;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;

        /// <summary>
        /// Adds the force straight to velocity, with no mass or time step. Unity's default force
        /// mode scales by fixed time step over mass.
        /// </summary>
        public void AddForce(Vector3 force) { velocity += force; }
    }

    public class Texture : Object { }

    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class RuntimeAnimatorController : Object { }

    public class AnimatorOverrideController : RuntimeAnimatorController { }

    public class Material : Object
    {
        public Texture mainTexture;
        public Color color = Color.white;

        internal Material Copy() { return new Material { objectName = objectName, mainTexture = mainTexture, color = color }; }
    }

    public class Renderer : Component
    {
        /// <summary>
        /// A plain field, so reading it gives the assigned material itself. Unity's getter hands
        /// this renderer its own copy instead.
        /// </summary>
        public Material material = new Material();
        public bool enabled = true;
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];

        /// <summary>Appends each instance's vertices, moved through its matrix.</summary>
        public void CombineMeshes(CombineInstance[] combine)
        {
            List<Vector3> all = new List<Vector3>();
            foreach (CombineInstance c in combine)
            {
                if (c.mesh != null)
                {
                    foreach (Vector3 v in c.mesh.vertices)
                    {
                        all.Add(c.transform.MultiplyPoint3x4(v));
                    }
                }
            }
            vertices = all.ToArray();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        /// <summary>
        /// The same object as sharedMesh here. Unity's mesh getter copies the shared mesh on first
        /// access.
        /// </summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Light : Behaviour { }

    public class TextMesh : Component
    {
        public string text = string.Empty;
    }

    /// <summary>Records its controller, the triggers set and the bools.</summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        [NoCopy] public List<string> triggers = new List<string>();
        [NoCopy] Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetTrigger(string name) { triggers.Add(name); }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        /// <summary>What it last played, with Play or PlayOneShot; null after Stop.</summary>
        [NoCopy] public AudioClip lastPlayed;

        public void Play() { lastPlayed = clip; }
        public void Stop() { lastPlayed = null; }
        public void PlayOneShot(AudioClip shot) { lastPlayed = shot; }
    }

    public class TerrainData : Object
    {
        public Vector3 size;
        /// <summary>
        /// SetAlphamaps swaps in the whole array and ignores x and y. Unity writes the map into the
        /// existing one at that offset.
        /// </summary>
        float[,,] alphamaps = new float[1, 1, 1];

        public int alphamapWidth { get { return alphamaps.GetLength(1); } }
        public int alphamapHeight { get { return alphamaps.GetLength(0); } }

        /// <summary>Indexed [y, x, layer], as Unity's.</summary>
        public void SetAlphamaps(int x, int y, float[,,] map) { alphamaps = map; }

        public float[,,] GetAlphamaps(int x, int y, int width, int height)
        {
            int layers = alphamaps.GetLength(2);
            float[,,] part = new float[height, width, layers];
            for (int j = 0; j < height; j++)
            {
                for (int i = 0; i < width; i++)
                {
                    for (int l = 0; l < layers; l++)
                    {
                        part[j, i, l] = alphamaps[y + j, x + i, l];
                    }
                }
            }
            return part;
        }
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData;

        public static Terrain activeTerrain
        {
            get { Terrain[] all = FindObjectsOfType<Terrain>(); return all.Length > 0 ? all[0] : null; }
        }
    }

    public static class Shader
    {
        public static int globalMaximumLOD;
    }
}
