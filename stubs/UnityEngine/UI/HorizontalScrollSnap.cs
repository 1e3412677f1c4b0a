// Stand-in for the UI extension HorizontalScrollSnap (the library is not available here): snaps the content of the
// ScrollRect on its object so that the chosen child page sits at the content's reference point, at once or over a
// short unscaled-time glide, and reports the start, each moving frame, the stop and the page change.
using System;

namespace UnityEngine.UI.Extensions
{
    [RequireComponent(typeof(ScrollRect))]
    public class HorizontalScrollSnap : MonoBehaviour
    {
        const float kGlideSeconds = 0.25f;

        int m_currentPage;
        bool m_moving;
        float m_fromX;
        float m_toX;
        float m_elapsed;

        public event Action<int> OnScreenChange;
        public event Action OnStarted;
        public event Action OnMoving;
        public event Action OnStopped;

        public void SetCurrentSnapItem(int index, bool animate)
        {
            RectTransform content = GetComponent<ScrollRect>().content;
            if (content == null || content.childCount == 0) return;

            index = Mathf.Clamp(index, 0, content.childCount - 1);
            Transform page = content.GetChild(index);
            RectTransform pageRect = page as RectTransform;
            float targetX = -(pageRect != null ? pageRect.anchoredPosition.x : page.localPosition.x);
            bool changed = index != m_currentPage;
            m_currentPage = index;

            if (!animate)
            {
                m_moving = false;
                content.anchoredPosition = new Vector2(targetX, content.anchoredPosition.y);
                if (changed && OnScreenChange != null) OnScreenChange(index);
                return;
            }

            m_fromX = content.anchoredPosition.x;
            m_toX = targetX;
            m_elapsed = 0f;
            m_moving = true;
            if (OnStarted != null) OnStarted();
            if (changed && OnScreenChange != null) OnScreenChange(index);
        }

        void Update()
        {
            if (!m_moving) return;

            RectTransform content = GetComponent<ScrollRect>().content;
            if (content == null)
            {
                m_moving = false;
                return;
            }

            m_elapsed += Time.unscaledDeltaTime;
            float t = Mathf.Clamp01(m_elapsed / kGlideSeconds);
            content.anchoredPosition = new Vector2(Mathf.Lerp(m_fromX, m_toX, t), content.anchoredPosition.y);
            if (OnMoving != null) OnMoving();

            if (t >= 1f)
            {
                m_moving = false;
                if (OnStopped != null) OnStopped();
            }
        }
    }
}
