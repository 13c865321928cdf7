// Stand-in for Unity's UI, EventSystems and SceneManagement namespaces.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    /// <summary>Pressed between a pointer down and up.</summary>
    public class Selectable : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        bool pressed;

        public bool IsPressed() { return pressed && enabled && gameObject.activeInHierarchy; }
        public void OnPointerDown(PointerEventData eventData) { pressed = true; }
        public void OnPointerUp(PointerEventData eventData) { pressed = false; }
    }

    /// <summary>
    /// Unlike Unity's Button, this stub's Button handles no pointer click, so onClick runs only
    /// when something calls Invoke directly.
    /// </summary>
    public class Button : Selectable
    {
        /// <summary>The calls the scene wires (kept) and those scripts add (removed by RemoveAllListeners).</summary>
        public class ButtonClickedEvent
        {
            internal List<Action> persistent = new List<Action>();
            List<Action> added = new List<Action>();

            public void AddListener(Action call) { added.Add(call); }
            public void RemoveAllListeners() { added.Clear(); }

            public void Invoke()
            {
                List<Action> calls = new List<Action>(persistent);
                calls.AddRange(added);
                foreach (Action call in calls)
                {
                    EngineHost.Guard(call);
                }
            }
        }

        [NoCopy] public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        public string text = string.Empty;
    }

    public class Scrollbar : Selectable
    {
        /// <summary>
        /// In this stub value is a plain field: nothing clamps it to 0..1 or raises onValueChanged,
        /// as Unity's Scrollbar does.
        /// </summary>
        public float value;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The namespace the scripts import; scenes load through Application.LoadLevel.</summary>
    public static class SceneManager { }
}
