// Stand-in for Unity's UI Selectable, Button and Slider (Unity is not available here): keep what is set on them;
// onClick runs its listeners when invoked, and a slider's value is clamped to its range and reported when it changes.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        Image m_image;

        public bool interactable { get; set; } = true;

        // The Image the selectable draws with; by default the one on its own object.
        public Image image
        {
            get
            {
                if (m_image == null) m_image = GetComponent<Image>();
                return m_image;
            }
            set { m_image = value; }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        float m_minValue;
        float m_maxValue = 1f;
        float m_value;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue { get { return m_minValue; } set { m_minValue = value; Set(m_value); } }
        public float maxValue { get { return m_maxValue; } set { m_maxValue = value; Set(m_value); } }
        public float value { get { return m_value; } set { Set(value); } }

        void Set(float newValue)
        {
            newValue = Mathf.Clamp(newValue, m_minValue, m_maxValue);
            if (newValue == m_value) return;
            m_value = newValue;
            onValueChanged.Invoke(newValue);
        }
    }
}
