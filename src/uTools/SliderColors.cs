using UnityEngine;
using UnityEngine.UI;

namespace uTools
{
    /// <summary>
    /// (UI) SliderColors를 사용하면 Slider의 값에 따라 Color를 변경할 수 있습니다.
    /// <para>[CF/SliderColors.cs]</para>
    /// </summary>
    public class SliderColors : MonoBehaviour
    {
        public Image target;
        Slider mSlider;

        public Color[] colors = new Color[] { Color.red, Color.yellow, Color.green };

        void Start()
        {
            mSlider = GetComponent<Slider>();
            if (mSlider == null)
            {
                Debug.LogError(" 'uSliderColors' can't find 'Slider'.");
                // Without a Slider, no listener is added and the colour never changes.
                return;
            }
            if (target == null)
            {
                // Falls back to the first Image on the slider or its children.
                target = mSlider.GetComponentInChildren<Image>();
            }

            mSlider.onValueChanged.AddListener(OnValueChanged);
            // Applies the starting colour once, since the listener fires only on changes.
            OnValueChanged(mSlider.value);
        }

        public void OnValueChanged(float value)
        {
            // The value is taken as a fraction of the slider's range first. With three colours,
            // 0.75 of it gives temp 1.5 and pos 1, so yellow and green are blended halfway. The
            // maximum gives pos 2, which is green exactly.
            float temp = Mathf.InverseLerp(mSlider.minValue, mSlider.maxValue, value) * (this.colors.Length - 1);
            int pos = Mathf.FloorToInt(temp);
            Color color = colors[0];
            if (pos + 1 < colors.Length)
                color = Color.Lerp(colors[pos], colors[pos + 1], temp - pos);
            else if (pos < colors.Length)
                color = colors[pos];
            target.color = color;
        }
    }
}
