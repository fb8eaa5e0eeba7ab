// Stand-in for Unity's UI and event system (UnityEngine.UI Text and Image; UnityEngine.EventSystems
// pointer events): texts and images keep their values, and ExecuteEvents hands a pointer event to
// every component of an object that implements the handler, as Unity's event system delivers it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic { }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Camera pressEventCamera { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }

        void OnEnable() { current = this; }

        /// <summary>
        /// Hits each active UI element that takes pointer events and whose rectangle, centred on
        /// its position in screen pixels, holds the pointer.
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            foreach (Object o in Engine.FindAll(typeof(IEventSystemHandler)).Distinct())
            {
                var c = (Component)o;
                if (!(c.transform is RectTransform rt)) continue;
                Vector3 p = rt.position;
                if (Mathf.Abs(eventData.position.x - p.x) <= rt.sizeDelta.x / 2 && Mathf.Abs(eventData.position.y - p.y) <= rt.sizeDelta.y / 2
                    && !raycastResults.Any(r => r.gameObject == c.gameObject))
                    raycastResults.Add(new RaycastResult { gameObject = c.gameObject });
            }
        }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerDownHandler> pointerDownHandler => (h, d) => h.OnPointerDown((PointerEventData)d);
        public static EventFunction<IPointerUpHandler> pointerUpHandler => (h, d) => h.OnPointerUp((PointerEventData)d);
        public static EventFunction<IPointerClickHandler> pointerClickHandler => (h, d) => h.OnPointerClick((PointerEventData)d);
        public static EventFunction<IDragHandler> dragHandler => (h, d) => h.OnDrag((PointerEventData)d);

        /// <summary>Calls the handler on each enabled component of an active object; true if any took it.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            var handlers = target.GetComponents<T>().Where(h => !(h is Behaviour b) || b.enabled).ToList();
            foreach (T handler in handlers) functor(handler, eventData);
            return handlers.Count > 0;
        }
    }
}

namespace UnityEngine.Events
{
    // Named by NoInputSwipe and NoInputTilt, which use none of its types.
}
