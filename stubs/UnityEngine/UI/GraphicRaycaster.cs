// Stand-in for uGUI's GraphicRaycaster and CanvasScaler (engine). The raycaster hits the active
// raycast-target Graphics of its canvas whose rect holds the screen point, topmost (drawn last)
// first. Screen-space canvases are laid out in pixels: a rect's screen corners are its world
// corners; world-space canvases are projected through their camera. The scaler keeps its settings.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        [SerializeField] bool m_IgnoreReversedGraphics = true;

        Canvas canvas { get { return GetComponent<Canvas>(); } }

        public override Camera eventCamera
        {
            get
            {
                Canvas c = canvas;
                if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay) return null;
                if (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null) return null;
                return c.worldCamera != null ? c.worldCamera : Camera.main;
            }
        }

        public override int sortOrderPriority
        {
            get { Canvas c = canvas; return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.sortingOrder : base.sortOrderPriority; }
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas c = canvas;
            if (c == null || !c.isActiveAndEnabled) return;
            Camera cam = c.renderMode == RenderMode.WorldSpace ? eventCamera : null;
            if (c.renderMode == RenderMode.WorldSpace && cam == null) return;
            Vector2 point = eventData.position;

            var drawn = new List<Graphic>();
            CollectGraphics(c.transform, c, drawn);

            var hits = new List<RaycastResult>();
            var corners = new Vector3[4];
            for (int depth = drawn.Count - 1; depth >= 0; depth--)
            {
                Graphic g = drawn[depth];
                if (!g.raycastTarget || g.canvasRenderer.cull || !g.isActiveAndEnabled) continue;
                RectTransform rt = g.rectTransform;
                if (rt == null) continue;
                rt.GetWorldCorners(corners);
                float distance = 0f;
                if (cam != null)
                {
                    Vector3 forward = rt.rotation * Vector3.forward;
                    if (m_IgnoreReversedGraphics && Vector3.Dot(cam.transform.rotation * Vector3.forward, forward) <= 0f) continue;
                    for (int i = 0; i < 4; i++) corners[i] = cam.WorldToScreenPoint(corners[i]);
                    if (corners[0].z < 0f) continue;
                    distance = Vector3.Distance(cam.transform.position, rt.position);
                }
                if (!Contains(corners, point) || !g.Raycast(point, cam)) continue;
                hits.Add(new RaycastResult
                {
                    gameObject = g.gameObject, module = this, distance = distance, screenPosition = point,
                    depth = depth, sortingOrder = c.sortingOrder, worldPosition = rt.position, worldNormal = -(rt.rotation * Vector3.forward)
                });
            }
            for (int i = 0; i < hits.Count; i++)
            {
                RaycastResult r = hits[i];
                r.index = resultAppendList.Count;
                resultAppendList.Add(r);
            }
        }

        /// The graphics this canvas draws, in drawing order (parents before children, siblings in
        /// order); a nested canvas draws its own part.
        static void CollectGraphics(Transform t, Canvas owner, List<Graphic> into)
        {
            if (!t.gameObject.activeInHierarchy) return;
            foreach (Graphic g in t.GetComponents<Graphic>()) into.Add(g);
            for (int i = 0; i < t.childCount; i++)
            {
                Transform child = t.GetChild(i);
                if (child.GetComponent<Canvas>() != null) continue;
                CollectGraphics(child, owner, into);
            }
        }

        /// Whether the point lies in the quad of the four screen corners (in either winding).
        static bool Contains(Vector3[] q, Vector2 p)
        {
            bool pos = false, neg = false;
            for (int i = 0; i < 4; i++)
            {
                Vector2 a = q[i], b = q[(i + 1) % 4];
                float cross = (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
                if (cross > 0f) pos = true;
                else if (cross < 0f) neg = true;
            }
            // A rect scaled to nothing holds no point.
            return (pos || neg) && !(pos && neg);
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800f, 600f);

        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
    }
}
