// Stand-in for the Unity engine: RectTransform rectangles, laid out from anchors, pivot, position and size.
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public enum Edge { Left, Right, Top, Bottom }

        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition = Vector2.zero;
        public Vector2 sizeDelta = new Vector2(100, 100);

        /// <summary>The rectangle in this transform's own units, relative to its pivot.</summary>
        public Rect rect
        {
            get
            {
                var r = RectInParent();
                return new Rect(-pivot.x * r.width, -pivot.y * r.height, r.width, r.height);
            }
        }

        /// <summary>Stretches to the whole parent.</summary>
        public void Stretch()
        {
            anchorMin = Vector2.zero;
            anchorMax = Vector2.one;
            sizeDelta = Vector2.zero;
            anchoredPosition = Vector2.zero;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            bool horizontal = edge == Edge.Left || edge == Edge.Right;
            bool end = edge == Edge.Right || edge == Edge.Top;
            float anchor = end ? 1 : 0;
            if (horizontal)
            {
                anchorMin.x = anchorMax.x = anchor;
                sizeDelta.x = size;
                anchoredPosition.x = end ? -inset - size * (1 - pivot.x) : inset + size * pivot.x;
            }
            else
            {
                anchorMin.y = anchorMax.y = anchor;
                sizeDelta.y = size;
                anchoredPosition.y = end ? -inset - size * (1 - pivot.y) : inset + size * pivot.y;
            }
        }

        private RectTransform ParentRect => parent as RectTransform;

        /// <summary>Canvas units for the root: the screen divided by its scale.</summary>
        private Rect RectInParent()
        {
            var p = ParentRect;
            if (p == null)
                return new Rect(0, 0, Screen.width / localScale.x, Screen.height / localScale.y);
            var pr = p.rect;
            var layout = p.GetComponent<VerticalLayoutGroup>();
            // Children of a VerticalLayoutGroup are placed here each time their rect is read,
            // stacked from the top by LayoutElement.preferredHeight or else sizeDelta.y, and their
            // anchors, pivot and anchoredPosition play no part; Unity instead writes the layout
            // into each child during a layout rebuild.
            if (layout != null && gameObject.activeSelf)
            {
                float top = pr.yMax - layout.padding.top;
                foreach (RectTransform sibling in p.children.OfType<RectTransform>().Where(c => c.gameObject.activeSelf))
                {
                    float h = sibling.PreferredHeight();
                    if (sibling == this)
                        return new Rect(pr.x + layout.padding.left, top - h,
                            pr.width - layout.padding.left - layout.padding.right, h);
                    top -= h + layout.spacing;
                }
            }
            float minX = pr.x + anchorMin.x * pr.width, maxX = pr.x + anchorMax.x * pr.width;
            float minY = pr.y + anchorMin.y * pr.height, maxY = pr.y + anchorMax.y * pr.height;
            float w = maxX - minX + sizeDelta.x, h2 = maxY - minY + sizeDelta.y;
            float px = minX + (maxX - minX) * pivot.x + anchoredPosition.x;
            float py = minY + (maxY - minY) * pivot.y + anchoredPosition.y;
            return new Rect(px - w * pivot.x, py - h2 * pivot.y, w, h2);
        }

        private float PreferredHeight()
        {
            var le = GetComponent<LayoutElement>();
            return le != null && le.preferredHeight > 0 ? le.preferredHeight : sizeDelta.y;
        }

        /// <summary>The rectangle in screen pixels: canvas units times the canvas scale.</summary>
        public Rect ScreenRect()
        {
            var p = ParentRect;
            if (p == null) return new Rect(0, 0, Screen.width, Screen.height);
            var pr = p.ScreenRect();
            var plr = p.rect;
            float f = p.Scale();
            var r = RectInParent();
            float px = pr.x + (r.x + r.width * pivot.x - plr.x) * f, py = pr.y + (r.y + r.height * pivot.y - plr.y) * f;
            float w = r.width * f * localScale.x, h = r.height * f * localScale.y;
            return new Rect(px - w * pivot.x, py - h * pivot.y, w, h);
        }

        private float Scale() => ParentRect == null ? localScale.x : localScale.x * ParentRect.Scale();
    }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) =>
            rect.ScreenRect().Contains(screenPoint);
        /// <summary>
        /// The camera argument is ignored here, while Unity uses it to map the point for canvases
        /// drawn by a camera or placed in world space.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) =>
            rect.ScreenRect().Contains(screenPoint);
    }
}
