// Stand-in for Unity's engine objects: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Marks engine state that Instantiate leaves fresh in a copy (links, lifecycle).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class NoCopyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The type is ignored in this stub, so adding a script adds nothing else, unlike Unity,
        /// which also adds the required component.
        /// </summary>
        public RequireComponent(Type type) { }
    }

    public class Object
    {
        [NoCopy] internal string objectName = string.Empty;
        [NoCopy] internal bool destroyed;

        public string name
        {
            get { Component c = this as Component; return c != null ? c.gameObject.objectName : objectName; }
            set { Component c = this as Component; if (c != null) c.gameObject.objectName = value; else objectName = value; }
        }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o is Object other ? this == other : base.Equals(o); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            GameObject copy = Cloner.Copy(source);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.Refresh();
            return original is GameObject ? copy : copy.GetComponent(original.GetType());
        }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
            {
                EngineHost.destroys.Add(new KeyValuePair<Object, double>(obj, EngineHost.time + t));
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            // This stub marks the topmost ancestor persistent even when target is a child, unlike
            // Unity, which applies DontDestroyOnLoad only to root objects.
            go.transform.root.gameObject.persistent = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in EngineHost.objects.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    found.AddRange(go.GetComponents<T>());
                }
            }
            return found.ToArray();
        }

        /// <summary>Destroys now: the object, its components and, for a GameObject, its children.</summary>
        internal void DestroyNow()
        {
            if (destroyed)
            {
                return;
            }
            GameObject go = this as GameObject;
            if (go == null)
            {
                ((Component)this).Release();
                ((Component)this).gameObject.components.Remove((Component)this);
                return;
            }
            go.transform.SetParentInternal(null);
            go.DestroyTree();
        }
    }

    public sealed class GameObject : Object
    {
        [NoCopy] internal List<Component> components = new List<Component>();
        [NoCopy] internal bool persistent;
        [NoCopy] internal bool isAsset;
        internal bool activeFlag = true;
        public string tag = "Untagged";
        public int layer;

        /// <summary>A new object at the scene's root; a RectTransform among the types replaces its Transform.</summary>
        public GameObject(string name, params Type[] components)
        {
            objectName = name;
            isAsset = EngineHost.buildingAsset;
            bool rect = Array.IndexOf(components, typeof(RectTransform)) >= 0;
            Attach(rect ? new RectTransform() : new Transform());
            if (!isAsset)
            {
                EngineHost.objects.Add(this);
            }
            foreach (Type t in components)
            {
                if (t != typeof(RectTransform) && t != typeof(Transform))
                {
                    AddComponent(t);
                }
            }
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public bool activeSelf { get { return activeFlag; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeFlag)
                {
                    return false;
                }
                Transform parent = transform.parent;
                return parent == null ? !isAsset : parent.gameObject.activeInHierarchy;
            }
        }

        /// <summary>The old Unity property: reads and sets activeSelf.</summary>
        public bool active { get { return activeSelf; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (activeFlag != value)
            {
                activeFlag = value;
                Refresh();
            }
        }

        /// <summary>
        /// Only an exact name matches here, unlike Unity's GameObject.Find, which also follows a
        /// slash-separated path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineHost.objects)
            {
                if (go.objectName == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>
        /// Any tag string is accepted here, and an unknown one gives an empty array, unlike Unity,
        /// which throws for a tag that is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return EngineHost.objects.FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray();
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            return components.Find(c => type.IsInstanceOfType(c));
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        /// <summary>This object's and its active descendants' components of type T.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>(GetComponents<T>());
            foreach (Transform child in transform.children)
            {
                if (child.gameObject.activeInHierarchy)
                {
                    found.AddRange(child.gameObject.GetComponentsInChildren<T>());
                }
            }
            return found.ToArray();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Refresh();
            return c;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour b && !isAsset)
            {
                EngineHost.behaviours.Add(b);
            }
        }

        /// <summary>Sends Awake/OnEnable or OnDisable to this tree's scripts whose state changed.</summary>
        internal void Refresh()
        {
            if (EngineHost.loading || destroyed)
            {
                return;
            }
            bool live = activeInHierarchy;
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour b && !c.destroyed)
                {
                    if (live)
                    {
                        b.Activate();
                    }
                    else
                    {
                        b.Deactivate();
                    }
                }
            }
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.Refresh();
            }
        }

        internal void DestroyTree()
        {
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.DestroyTree();
            }
            foreach (Component c in components)
            {
                c.Release();
            }
            destroyed = true;
            EngineHost.objects.Remove(this);
        }
    }

    public class Component : Object
    {
        [NoCopy] internal GameObject go;

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public string tag { get { return go.tag; } }

        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public bool CompareTag(string t) { return go.tag == t; }

        /// <summary>Marks it destroyed; a script gets OnDisable and leaves the frame loop.</summary>
        internal void Release()
        {
            if (this is MonoBehaviour b)
            {
                b.Deactivate();
                EngineHost.behaviours.Remove(b);
            }
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set { enabledFlag = value; go.Refresh(); }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NoCopy] internal bool awoken;
        [NoCopy] internal bool onEnabled;
        [NoCopy] internal bool started;
        [NoCopy] internal List<Routine> routines = new List<Routine>();

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Routine r = new Routine { body = routine };
            routines.Add(r);
            r.Advance(this);
            return new Coroutine();
        }

        internal bool Ready { get { return !destroyed && started && enabled && go.activeInHierarchy; } }

        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                EngineHost.Send(this, "Awake");
            }
            if (enabled && !onEnabled && !destroyed)
            {
                onEnabled = true;
                EngineHost.Send(this, "OnEnable");
            }
        }

        internal void Deactivate()
        {
            if (!go.activeInHierarchy || destroyed)
            {
                routines.Clear();
            }
            if (onEnabled)
            {
                onEnabled = false;
                EngineHost.Send(this, "OnDisable");
            }
        }
    }

    public sealed class Coroutine { }

    public sealed class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A running coroutine: a null yield waits a frame, WaitForSeconds game seconds, a WWW until done.</summary>
    internal sealed class Routine
    {
        internal IEnumerator body;
        internal int frame;
        internal double until;

        internal void Advance(MonoBehaviour owner)
        {
            bool more;
            try
            {
                more = body.MoveNext();
            }
            catch (Exception e)
            {
                EngineHost.Report(e);
                more = false;
            }
            if (!more)
            {
                owner.routines.Remove(this);
                return;
            }
            frame = EngineHost.frame + 1;
            WaitForSeconds wait = body.Current as WaitForSeconds;
            until = wait != null ? EngineHost.time + wait.seconds - 1e-6 : 0;
        }
    }

    public class Transform : Component
    {
        [NoCopy] internal Transform parentTransform;
        [NoCopy] internal List<Transform> children = new List<Transform>();
        Vector3 local;
        Quaternion localRot = Quaternion.identity;

        public Transform parent { get { return parentTransform; } }
        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public Vector3 localPosition { get { return local; } set { local = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }

        public Vector3 position
        {
            get { return parentTransform == null ? local : parentTransform.position + parentTransform.rotation * local; }
            set { local = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        /// <summary>
        /// Transforms in this stub have no scale, so both matrices carry only rotation and
        /// translation, unlike Unity's, which include the lossy scale.
        /// </summary>
        public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.TRS(position, rotation); } }
        public Matrix4x4 worldToLocalMatrix { get { return Matrix4x4.TRS(Quaternion.Inverse(rotation) * -position, Quaternion.Inverse(rotation)); } }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

        public void Rotate(float x, float y, float z) { Rotate(x, y, z, Space.Self); }

        public void Rotate(float x, float y, float z, Space relativeTo)
        {
            if (relativeTo == Space.Self)
            {
                localRot = localRot * Quaternion.Euler(x, y, z);
            }
            else
            {
                rotation = Quaternion.Euler(x, y, z) * rotation;
            }
        }

        public void LookAt(Transform target)
        {
            rotation = Quaternion.LookRotation(target.position - position);
        }

        public Transform FindChild(string name)
        {
            return children.Find(c => c.gameObject.objectName == name);
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t == null ? null : t.FindChild(part);
            }
            return t;
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            Vector3 p = position;
            Quaternion r = rotation;
            SetParentInternal(parent);
            if (worldPositionStays)
            {
                position = p;
                rotation = r;
            }
            gameObject.Refresh();
        }

        internal void SetParentInternal(Transform parent)
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = parent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// These are plain fields in this stub and setting them moves nothing, unlike Unity, where
        /// anchoredPosition and sizeDelta place and size the rect.
        /// </summary>
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;
    }
}
