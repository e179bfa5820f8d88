// Stands in for the Unity engine's RectTransform: a Transform with a size and anchors in its parent's rect.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        internal Vector2 m_SizeDelta;
        internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// The pivot has no public property here, unlike Unity's RectTransform.pivot, so it stays
        /// at the centre unless CopyLocalFrom copies in another.
        /// </summary>
        internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }

        /// <summary>The pivot's position relative to the anchor reference point in the parent's rect.</summary>
        public Vector2 anchoredPosition
        {
            get
            {
                AnchorPoint(out float ax, out float ay);
                return new Vector2(localPosition.x - ax, localPosition.y - ay);
            }
            set
            {
                AnchorPoint(out float ax, out float ay);
                localPosition = new Vector3(value.x + ax, value.y + ay, localPosition.z);
            }
        }

        public Rect rect
        {
            get
            {
                Size(out float w, out float h);
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }

        // Size is sizeDelta plus the anchors' share of the parent's size.
        void Size(out float w, out float h)
        {
            w = m_SizeDelta.x;
            h = m_SizeDelta.y;
            if (m_Parent is RectTransform p)
            {
                p.Size(out float pw, out float ph);
                w += (m_AnchorMax.x - m_AnchorMin.x) * pw;
                h += (m_AnchorMax.y - m_AnchorMin.y) * ph;
            }
        }

        void AnchorPoint(out float x, out float y)
        {
            x = y = 0f;
            if (!(m_Parent is RectTransform p)) return;
            p.Size(out float pw, out float ph);
            x = -p.m_Pivot.x * pw + pw * (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x);
            y = -p.m_Pivot.y * ph + ph * (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y);
        }

        internal override void CopyLocalFrom(Transform other)
        {
            base.CopyLocalFrom(other);
            if (!(other is RectTransform r)) return;
            m_SizeDelta = r.m_SizeDelta;
            m_AnchorMin = r.m_AnchorMin;
            m_AnchorMax = r.m_AnchorMax;
            m_Pivot = r.m_Pivot;
        }
    }
}
