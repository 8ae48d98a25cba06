// Stand-in for Unity's UI (UnityEngine.UI), events (UnityEngine.Events), pointer events
// (UnityEngine.EventSystems) and analytics (UnityEngine.Analytics, a service: it only logs).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        private readonly List<Action> persistent = new List<Action>();
        private readonly List<Action> runtime = new List<Action>();

        public void AddListener(Action call) => runtime.Add(call);

        /// <summary>What the inspector wires; the host adds these when it builds a scene.</summary>
        public void AddPersistentListener(Action call) => persistent.Add(call);

        public int GetPersistentEventCount() => persistent.Count;

        public void Invoke()
        {
            foreach (var call in persistent.ToArray())
            {
                try { call(); }
                catch (Exception e) { Engine.LogException(e is System.Reflection.TargetInvocationException t ? t.InnerException : e); }
            }
            foreach (var call in runtime.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    /// <summary>Drags and scrolls move the content by the pointer's delta.</summary>
    public class ScrollRect : Behaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        public RectTransform content;

        public void OnBeginDrag(PointerEventData eventData) { }
        /// <summary>
        /// Content moves by the whole pointer delta, with no bounds, elasticity, inertia or axis
        /// settings, unlike Unity's ScrollRect.
        /// </summary>
        public void OnDrag(PointerEventData eventData) => content.anchoredPosition += eventData.delta;
        public void OnEndDrag(PointerEventData eventData) { }
        public void OnScroll(PointerEventData data) => content.anchoredPosition += data.scrollDelta;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current;
    }

    public class PointerEventData
    {
        public Vector2 position, delta, scrollDelta;
        public GameObject pointerEnter;
    }

    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IScrollHandler { void OnScroll(PointerEventData eventData); }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log("Analytics: " + customEventName + " " + string.Join(", ", eventData));
        }
    }
}
