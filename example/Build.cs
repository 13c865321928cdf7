// The host example's helpers for building scenes and prefabs in code.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

static class Build
{
    /// <summary>The panels the scenes show and hide, listed by the screen command when active.</summary>
    public static List<GameObject> panels = new List<GameObject>();

    public static GameObject Obj(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        go.transform.SetParent(parent, false);
        return go;
    }

    public static GameObject At(GameObject go, float x, float y, float z)
    {
        go.transform.localPosition = new Vector3(x, y, z);
        return go;
    }

    public static GameObject Inactive(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    public static GameObject Panel(string name, Transform parent)
    {
        GameObject go = Obj(name, parent, typeof(RectTransform));
        panels.Add(go);
        return go;
    }

    public static Text Label(string name, Transform parent, string text = "")
    {
        Text t = Obj(name, parent, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        t.text = text;
        return t;
    }

    public static Image Picture(string name, Transform parent)
    {
        return Obj(name, parent, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
    }

    /// <summary>A button with an Image, wired as the scene wires it (no call for buttons scripts wire).</summary>
    public static GameObject Btn(string name, Transform parent, Action call = null)
    {
        GameObject go = Obj(name, parent, typeof(RectTransform), typeof(Image), typeof(Button));
        if (call != null)
        {
            EngineHost.Wire(go.GetComponent<Button>(), call);
        }
        return go;
    }

    /// <summary>A button with a ToggleButton that opens and closes a panel.</summary>
    public static void Toggle(string name, Transform parent, GameObject panel)
    {
        GameObject go = Btn(name, parent);
        ToggleButton toggle = go.AddComponent<ToggleButton>();
        toggle.toggleable = panel;
        EngineHost.Wire(go.GetComponent<Button>(), toggle.toggle);
    }

    public static T With<T>(GameObject go, Action<T> set) where T : Component
    {
        T c = go.AddComponent<T>();
        set(c);
        return c;
    }

    public static void Mesh(GameObject go, params Vector3[] vertices)
    {
        go.AddComponent<MeshRenderer>();
        go.AddComponent<MeshFilter>().sharedMesh = new UnityEngine.Mesh { vertices = vertices };
    }
}
