// Stands in for Unity's UnityEngine.Events and UnityEngine.UI here: the widgets keep their values
// and raise their events; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> m_listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            m_listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in m_listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        [field: SerializeField]
        public Color color { get; set; } = Color.white;
    }

    /// <summary>
    /// The value stays in minValue..maxValue, 0..1 unless set; setting a new one raises
    /// onValueChanged.
    /// </summary>
    public class Slider : MonoBehaviour
    {
        public class SliderEvent : Events.UnityEvent<float>
        {
        }

        [SerializeField]
        private float m_value;

        [field: SerializeField]
        public float minValue { get; set; }

        [field: SerializeField]
        public float maxValue { get; set; } = 1f;

        public SliderEvent onValueChanged { get; } = new SliderEvent();

        public float value
        {
            get { return m_value; }
            set
            {
                float newValue = Mathf.Clamp(value, minValue, maxValue);
                if (newValue != m_value)
                {
                    m_value = newValue;
                    onValueChanged.Invoke(newValue);
                }
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
    }
}
