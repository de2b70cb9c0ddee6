// Stand-in for the engine's UI event system (UnityEngine.EventSystems). There is no screen to hit:
// the player names the object under the pointer and calls PointerEnter/Down/Move/Up, and the
// EventSystem turns that into the handler calls a real pointer produces, in the same order
// (enter/exit, down, up, click when released over the pressed object, begin drag past the drag
// threshold, drag, end drag). Each event goes to the nearest object up the parents that has
// an enabled handler for it; enter and exit go to every object between the old and new target.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class BaseEventData { }

    /// <summary>What the pointer hit: the object and where on the screen.</summary>
    public struct RaycastResult
    {
        public GameObject gameObject;
        public Vector2 screenPosition;
    }

    /// <summary>The pointer's state, handed to every pointer handler.</summary>
    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerClick { get; set; }
        public GameObject pointerDrag { get; set; }
        public bool dragging { get; set; }
        public bool eligibleForClick { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> Enabled = new List<EventSystem>();

        public int pixelDragThreshold = 10;
        [NonSerialized] private PointerEventData pointerState;

        /// <summary>The first event system that was enabled and still is.</summary>
        public static EventSystem current => Enabled.Count > 0 ? Enabled[0] : null;

        private void OnEnable()
        {
            if (!Enabled.Contains(this)) Enabled.Add(this);
        }

        private void OnDisable() => Enabled.Remove(this);

        /// <summary>The mouse pointer.</summary>
        public PointerEventData pointer => pointerState ?? (pointerState = new PointerEventData());

        /// <summary>Whether the pointer is over a shown UI object.</summary>
        public bool IsPointerOverGameObject() => pointer.pointerEnter != null && pointer.pointerEnter.activeInHierarchy;
        public bool IsPointerOverGameObject(int pointerId) => IsPointerOverGameObject();

        // --- the pointer, as the player moves and presses it ------------------------------------

        /// <summary>Moves the pointer onto a UI object (null: off the UI), sending exit and enter.</summary>
        public void PointerEnter(GameObject target)
        {
            var p = pointer;
            target = Hittable(target) ? target : null;
            p.pointerCurrentRaycast = HitAt(target, p.position);
            if (p.pointerEnter == target) return;
            var left = Chain(p.pointerEnter);
            var entered = Chain(target);
            p.pointerEnter = target;
            foreach (var go in left.Where(g => !entered.Contains(g))) Send<IPointerExitHandler>(go, h => h.OnPointerExit(p));
            foreach (var go in entered.Where(g => !left.Contains(g))) Send<IPointerEnterHandler>(go, h => h.OnPointerEnter(p));
        }

        /// <summary>Presses the button over a UI object, where the mouse is.</summary>
        public void PointerDown(GameObject target)
        {
            var p = pointer;
            p.position = Input.mousePosition;
            PointerEnter(target);
            target = p.pointerEnter;
            p.pressPosition = p.position;
            p.dragging = false;
            p.eligibleForClick = true;
            p.pointerClick = HandlerOf<IPointerClickHandler>(target);
            p.pointerDrag = HandlerOf<IDragHandler>(target);
            var down = HandlerOf<IPointerDownHandler>(target);
            p.pointerPress = down ?? p.pointerClick;
            Send<IPointerDownHandler>(down, h => h.OnPointerDown(p));
        }

        /// <summary>Moves the pressed pointer; past the drag threshold the drag begins.</summary>
        public void PointerMove(Vector2 delta)
        {
            var p = pointer;
            p.position += delta;
            p.pointerCurrentRaycast = HitAt(p.pointerEnter, p.position);
            if (p.pointerDrag == null) return;
            if (!p.dragging && (p.position - p.pressPosition).magnitude >= pixelDragThreshold)
            {
                p.dragging = true;
                p.eligibleForClick = false;
                Send<IBeginDragHandler>(p.pointerDrag, h => h.OnBeginDrag(p));
            }
            if (p.dragging) Send<IDragHandler>(p.pointerDrag, h => h.OnDrag(p));
        }

        /// <summary>Releases the button over a UI object (null: elsewhere).</summary>
        public void PointerUp(GameObject target)
        {
            var p = pointer;
            target = Hittable(target) ? target : null;
            p.pointerCurrentRaycast = HitAt(target, p.position);
            Send<IPointerUpHandler>(p.pointerPress, h => h.OnPointerUp(p));
            if (p.eligibleForClick && p.pointerClick != null && p.pointerClick == HandlerOf<IPointerClickHandler>(target))
                Send<IPointerClickHandler>(p.pointerClick, h => h.OnPointerClick(p));
            if (p.dragging) Send<IEndDragHandler>(p.pointerDrag, h => h.OnEndDrag(p));
            p.pointerPress = p.pointerClick = p.pointerDrag = null;
            p.dragging = p.eligibleForClick = false;
            PointerEnter(target);
        }

        // --- helpers -----------------------------------------------------------------------------

        private static RaycastResult HitAt(GameObject go, Vector2 position) =>
            new RaycastResult { gameObject = go, screenPosition = position };

        // A shown object not under a canvas group that lets the pointer through.
        private static bool Hittable(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            for (var t = go.transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group == null || !group.enabled) continue;
                if (!group.blocksRaycasts) return false;
            }
            return true;
        }

        private static List<GameObject> Chain(GameObject go)
        {
            var list = new List<GameObject>();
            for (var t = go != null ? go.transform : null; t != null; t = t.parent) list.Add(t.gameObject);
            return list;
        }

        private static IEnumerable<T> Handlers<T>(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return Enumerable.Empty<T>();
            return go.GetComponents<Component>().Where(c => c is T && (!(c is Behaviour b) || b.enabled)).Cast<T>().ToList();
        }

        /// <summary>The nearest object from go up the parents that handles T.</summary>
        private static GameObject HandlerOf<T>(GameObject go)
        {
            for (var t = go != null ? go.transform : null; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Any()) return t.gameObject;
            return null;
        }

        private static void Send<T>(GameObject go, Action<T> call)
        {
            foreach (var handler in Handlers<T>(go))
            {
                try { call(handler); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown }

    /// <summary>Calls the callbacks of its entries for the pointer events the object receives.</summary>
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
    {
        [Serializable]
        public class TriggerEvent : Events.UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        private void Fire(EventTriggerType type, BaseEventData data)
        {
            if (triggers == null) return;
            foreach (var entry in triggers.ToList())
                if (entry != null && entry.eventID == type) entry.callback?.Invoke(data);
        }

        public void OnPointerEnter(PointerEventData eventData) => Fire(EventTriggerType.PointerEnter, eventData);
        public void OnPointerExit(PointerEventData eventData) => Fire(EventTriggerType.PointerExit, eventData);
        public void OnPointerDown(PointerEventData eventData) => Fire(EventTriggerType.PointerDown, eventData);
    }
}
