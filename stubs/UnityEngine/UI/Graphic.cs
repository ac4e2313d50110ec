// Stand-in for uGUI's Graphic, MaskableGraphic and Image (engine): nothing is drawn; they keep
// color, sprite, fill and material, and CrossFadeColor/CrossFadeAlpha really fade the
// CanvasRenderer's color over scaled or unscaled time, as uGUI's tween runner does.
using System.Collections;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultUI;

        [SerializeField] protected Material m_Material;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;
        Coroutine colorTween;

        /// <summary>
        /// Setting color here only stores it, unlike uGUI, which also marks the graphic's vertices
        /// dirty so it is redrawn.
        /// </summary>
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                CanvasRenderer r = GetComponent<CanvasRenderer>();
                return r != null ? r : gameObject.AddComponent<CanvasRenderer>();
            }
        }

        /// The nearest active and enabled Canvas above (or on) this object.
        public Canvas canvas
        {
            get
            {
                foreach (Canvas c in GetComponentsInParent<Canvas>())
                    if (c.isActiveAndEnabled) return c;
                return null;
            }
        }

        public static Material defaultGraphicMaterial
        {
            get { return s_DefaultUI != null ? s_DefaultUI : (s_DefaultUI = new Material(Shader.Find("UI/Default"))); }
        }
        public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }
        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set { m_Material = value; }
        }
        public virtual Material materialForRendering { get { return material; } }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            CrossFadeColor(new Color(1f, 1f, 1f, alpha), duration, ignoreTimeScale, true, false);
        }

        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            if (!useRGB && !useAlpha) return;
            CanvasRenderer r = canvasRenderer;
            Color start = r.GetColor();
            Color target = new Color(useRGB ? targetColor.r : start.r, useRGB ? targetColor.g : start.g,
                useRGB ? targetColor.b : start.b, useAlpha ? targetColor.a : start.a);
            if (colorTween != null) { StopCoroutine(colorTween); colorTween = null; }
            if (start == target) return;
            if (!gameObject.activeInHierarchy) { r.SetColor(target); return; }
            colorTween = StartCoroutine(FadeColor(r, start, target, duration, ignoreTimeScale));
        }

        IEnumerator FadeColor(CanvasRenderer r, Color start, Color target, float duration, bool ignoreTimeScale)
        {
            float elapsed = 0f;
            while (elapsed < duration)
            {
                elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
                if (r == null) yield break;
                r.SetColor(Color.Lerp(start, target, Mathf.Clamp01(elapsed / duration)));
                yield return null;
            }
            if (r != null) r.SetColor(target);
            colorTween = null;
        }

        /// Whether this graphic takes a raycast at a screen point it covers: a CanvasGroup above that
        /// doesn't block raycasts lets it through (up to a group ignoring its parents or a sorting canvas).
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            // This only walks the CanvasGroups and sorting canvases above, ignoring the point and
            // the camera, unlike uGUI, which also asks each raycast filter on the way up (such as
            // masks and an Image's alpha hit test) whether the point is valid.
            if (!isActiveAndEnabled) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (Component c in t.GetComponents<Component>())
                {
                    if (c is Canvas cv && cv.overrideSorting) stop = true;
                    if (c is CanvasGroup g && g.enabled)
                    {
                        if (!g.blocksRaycasts) return false;
                        if (g.ignoreParentGroups) stop = true;
                    }
                }
                if (stop) break;
            }
            return true;
        }
    }

    /// <summary>
    /// It has an empty body here, so masks and stencils have no effect on it, unlike uGUI's
    /// MaskableGraphic.
    /// </summary>
    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }
}
