// Stand-in for the members of Unity's RectTransform (Unity is not available here): anchors, pivot and size delta are
// kept; the anchored position, offsets and rect are computed from them, the local position and the parent's rect.
namespace UnityEngine
{
    public partial class RectTransform
    {
        Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_pivot = new Vector2(0.5f, 0.5f);
        Vector2 m_sizeDelta = new Vector2(100f, 100f);

        public Vector2 pivot { get { return m_pivot; } set { m_pivot = value; } }
        public Vector2 sizeDelta { get { return m_sizeDelta; } set { m_sizeDelta = value; } }

        // The rectangle in local space, around the pivot: its size is the anchors' share of the parent's size plus
        // sizeDelta (so with both anchors on one point, the width is sizeDelta.x).
        public Rect rect
        {
            get
            {
                Rect parentRect = ParentRect();
                float width = parentRect.width * (m_anchorMax.x - m_anchorMin.x) + m_sizeDelta.x;
                float height = parentRect.height * (m_anchorMax.y - m_anchorMin.y) + m_sizeDelta.y;
                return new Rect(-m_pivot.x * width, -m_pivot.y * height, width, height);
            }
        }

        // The pivot's position relative to the anchor reference point (the point between the anchors given by the
        // pivot, in the parent's local space).
        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 reference = AnchorReference();
                Vector3 local = localPosition;
                return new Vector2(local.x - reference.x, local.y - reference.y);
            }
            set
            {
                Vector2 reference = AnchorReference();
                localPosition = new Vector3(reference.x + value.x, reference.y + value.y, localPosition.z);
            }
        }

        // Lower left corner relative to the lower left anchor.
        public Vector2 offsetMin
        {
            get
            {
                Vector2 position = anchoredPosition;
                return new Vector2(position.x - m_sizeDelta.x * m_pivot.x, position.y - m_sizeDelta.y * m_pivot.y);
            }
            set
            {
                Vector2 current = offsetMin;
                Vector2 change = new Vector2(value.x - current.x, value.y - current.y);
                Vector2 position = anchoredPosition;
                m_sizeDelta = new Vector2(m_sizeDelta.x - change.x, m_sizeDelta.y - change.y);
                anchoredPosition = new Vector2(position.x + change.x * (1f - m_pivot.x), position.y + change.y * (1f - m_pivot.y));
            }
        }

        // Upper right corner relative to the upper right anchor.
        public Vector2 offsetMax
        {
            get
            {
                Vector2 position = anchoredPosition;
                return new Vector2(position.x + m_sizeDelta.x * (1f - m_pivot.x), position.y + m_sizeDelta.y * (1f - m_pivot.y));
            }
            set
            {
                Vector2 current = offsetMax;
                Vector2 change = new Vector2(value.x - current.x, value.y - current.y);
                Vector2 position = anchoredPosition;
                m_sizeDelta = new Vector2(m_sizeDelta.x + change.x, m_sizeDelta.y + change.y);
                anchoredPosition = new Vector2(position.x + change.x * m_pivot.x, position.y + change.y * m_pivot.y);
            }
        }

        Rect ParentRect()
        {
            RectTransform parentRect = parent as RectTransform;
            return parentRect == null ? new Rect(0f, 0f, 0f, 0f) : parentRect.rect;
        }

        Vector2 AnchorReference()
        {
            Rect parentRect = ParentRect();
            float x = m_anchorMin.x + (m_anchorMax.x - m_anchorMin.x) * m_pivot.x;
            float y = m_anchorMin.y + (m_anchorMax.y - m_anchorMin.y) * m_pivot.y;
            return new Vector2(parentRect.x + parentRect.width * x, parentRect.y + parentRect.height * y);
        }
    }
}
