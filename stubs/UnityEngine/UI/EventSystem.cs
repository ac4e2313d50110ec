// Stand-in for Unity's EventSystem and its standalone input module (engine): each frame the current
// EventSystem reads the mouse from Input, raycasts every GraphicRaycaster and sends pointer
// enter/exit, down/up/click and drag events to the handlers of what lies on top.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
        public bool used { get; private set; }
        public void Reset() { used = false; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public List<GameObject> hovered { get; } = new List<GameObject>();
        public bool eligibleForClick { get; set; }
        public bool dragging { get; set; }
        public bool useDragThreshold { get; set; } = true;
        public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
    }

    public struct RaycastResult
    {
        GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } set { m_GameObject = value; } }
        public BaseRaycaster module;
        public float distance;
        public float index;
        public int depth;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        internal static readonly List<BaseRaycaster> active = new List<BaseRaycaster>();

        static BaseRaycaster() { Host.Resetting += () => active.Clear(); }

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
        public abstract Camera eventCamera { get; }
        public virtual int sortOrderPriority { get { return int.MinValue; } }

        protected override void OnEnable() { base.OnEnable(); if (!active.Contains(this)) active.Add(this); }
        protected override void OnDisable() { active.Remove(this); base.OnDisable(); }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        static EventSystem() { Host.Resetting += () => systems.Clear(); }

        [SerializeField] GameObject m_FirstSelected;
        [SerializeField] int m_DragThreshold = 10;
        GameObject selected;
        PointerEventData mouse;

        public static EventSystem current
        {
            get { return systems.Count > 0 ? systems[0] : null; }
            set
            {
                int i = systems.IndexOf(value);
                if (i >= 0) { systems.RemoveAt(i); systems.Insert(0, value); }
            }
        }

        public bool alreadySelecting { get; private set; }

        protected override void OnEnable()
        {
            base.OnEnable();
            systems.Add(this);
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
            base.OnDisable();
        }

        protected override void Start()
        {
            base.Start();
            if (m_FirstSelected != null && selected == null) SetSelectedGameObject(m_FirstSelected);
        }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, null); }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (alreadySelecting) return;
            alreadySelecting = true;
            this.selected = selected;
            alreadySelecting = false;
        }

        /// Every active raycaster's hits, topmost first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (BaseRaycaster module in BaseRaycaster.active.ToArray())
                if (module != null && module.IsActive()) module.Raycast(eventData, raycastResults);
            raycastResults.Sort(CompareResults);
        }

        static int CompareResults(RaycastResult a, RaycastResult b)
        {
            if (a.module != b.module)
            {
                int ap = a.module.sortOrderPriority, bp = b.module.sortOrderPriority;
                if (ap != bp) return bp.CompareTo(ap);
            }
            if (a.sortingOrder != b.sortingOrder) return b.sortingOrder.CompareTo(a.sortingOrder);
            if (a.module == b.module && a.depth != b.depth) return b.depth.CompareTo(a.depth);
            if (a.distance != b.distance) return a.distance.CompareTo(b.distance);
            return a.index.CompareTo(b.index);
        }

        protected virtual void Update()
        {
            if (current != this) return;
            ProcessMouse();
        }

        void ProcessMouse()
        {
            Vector2 position = Input.mousePosition;
            if (mouse == null) { mouse = new PointerEventData(this); mouse.position = position; }
            mouse.Reset();
            mouse.delta = position - mouse.position;
            mouse.position = position;
            mouse.button = PointerEventData.InputButton.Left;

            var hits = new List<RaycastResult>();
            RaycastAll(mouse, hits);
            RaycastResult top = hits.Count > 0 ? hits[0] : default(RaycastResult);
            mouse.pointerCurrentRaycast = top;
            GameObject over = top.gameObject;

            if (Input.GetMouseButtonDown(0)) Press(over);
            if (Input.GetMouseButtonUp(0)) Release(over);
            HandleEnterExit(mouse, over);
            if (Input.GetMouseButton(0)) Drag();
        }

        void Press(GameObject over)
        {
            PointerEventData e = mouse;
            e.eligibleForClick = true;
            e.delta = Vector2.zero;
            e.dragging = false;
            e.useDragThreshold = true;
            e.pressPosition = e.position;
            e.pointerPressRaycast = e.pointerCurrentRaycast;

            if (selected != null && GetEventHandler<Selectable>(over) != selected) SetSelectedGameObject(null, e);

            GameObject pressed = ExecuteHierarchy<IPointerDownHandler>(over, e, (h, d) => h.OnPointerDown(d));
            if (pressed == null) pressed = GetEventHandler<IPointerClickHandler>(over);

            e.pointerPress = pressed;
            e.rawPointerPress = over;
            e.pointerDrag = GetEventHandler<IDragHandler>(over);
        }

        void Release(GameObject over)
        {
            PointerEventData e = mouse;
            Execute<IPointerUpHandler>(e.pointerPress, e, (h, d) => h.OnPointerUp(d));

            GameObject clickHandler = GetEventHandler<IPointerClickHandler>(over);
            if (e.pointerPress != null && e.pointerPress == clickHandler && e.eligibleForClick)
                Execute<IPointerClickHandler>(e.pointerPress, e, (h, d) => h.OnPointerClick(d));

            e.eligibleForClick = false;
            e.pointerPress = null;
            e.rawPointerPress = null;

            if (e.pointerDrag != null && e.dragging)
                Execute<IEndDragHandler>(e.pointerDrag, e, (h, d) => h.OnEndDrag(d));
            e.dragging = false;
            e.pointerDrag = null;

            if (over != e.pointerEnter)
            {
                HandleEnterExit(e, null);
                HandleEnterExit(e, over);
            }
        }

        void Drag()
        {
            PointerEventData e = mouse;
            if (e.pointerDrag == null || !e.IsPointerMoving()) return;
            if (!e.dragging && (!e.useDragThreshold || (e.position - e.pressPosition).sqrMagnitude >= (float)m_DragThreshold * m_DragThreshold))
            {
                Execute<IBeginDragHandler>(e.pointerDrag, e, (h, d) => h.OnBeginDrag(d));
                e.dragging = true;
            }
            if (!e.dragging) return;
            if (e.pointerPress != e.pointerDrag)
            {
                Execute<IPointerUpHandler>(e.pointerPress, e, (h, d) => h.OnPointerUp(d));
                e.eligibleForClick = false;
                e.pointerPress = null;
                e.rawPointerPress = null;
            }
            Execute<IDragHandler>(e.pointerDrag, e, (h, d) => h.OnDrag(d));
        }

        /// Exit to the old hovered chain and enter to the new one, below their common ancestor.
        static void HandleEnterExit(PointerEventData e, GameObject newEnter)
        {
            if (newEnter == null || e.pointerEnter == null)
            {
                foreach (GameObject go in e.hovered.ToArray())
                    Execute<IPointerExitHandler>(go, e, (h, d) => h.OnPointerExit(d));
                e.hovered.Clear();
                if (newEnter == null) { e.pointerEnter = null; return; }
            }
            if (e.pointerEnter == newEnter && newEnter != null) return;

            Transform common = null;
            if (e.pointerEnter != null)
                for (Transform t = newEnter.transform; t != null && common == null; t = t.parent)
                    for (Transform u = e.pointerEnter.transform; u != null; u = u.parent)
                        if (u == t) { common = t; break; }

            if (e.pointerEnter != null)
            {
                for (Transform t = e.pointerEnter.transform; t != null && t != common; t = t.parent)
                {
                    Execute<IPointerExitHandler>(t.gameObject, e, (h, d) => h.OnPointerExit(d));
                    e.hovered.Remove(t.gameObject);
                }
            }

            e.pointerEnter = newEnter;
            for (Transform t = newEnter.transform; t != null && t != common; t = t.parent)
            {
                Execute<IPointerEnterHandler>(t.gameObject, e, (h, d) => h.OnPointerEnter(d));
                e.hovered.Add(t.gameObject);
            }
        }

        static bool Execute<T>(GameObject target, PointerEventData data, Action<T, PointerEventData> call) where T : class
        {
            if (target == null) return false;
            bool any = false;
            foreach (Component c in target.GetComponents<Component>())
            {
                if (!(c is T handler)) continue;
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                call(handler, data);
                any = true;
            }
            return any;
        }

        static GameObject ExecuteHierarchy<T>(GameObject root, PointerEventData data, Action<T, PointerEventData> call) where T : class
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
                if (Execute(t.gameObject, data, call)) return t.gameObject;
            return null;
        }

        static GameObject GetEventHandler<T>(GameObject root) where T : class
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
                foreach (Component c in t.GetComponents<Component>())
                    if (c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)) return t.gameObject;
            return null;
        }
    }
}
