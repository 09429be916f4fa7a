/*
 * Colors a slider's fill image along a three-stop gradient, c1 → c2 → c3, of the slider value. In
 * edit mode, Update recolors every frame; in play mode, the color changes only when other code
 * calls SliderColor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ETModel.Encore
{
    [ExecuteInEditMode]
    public class Misc_RadientSlider : MonoBehaviour
    {
        public Slider slider;
        public Image fillImg;
        public Color c1;
        public Color c2;
        public Color c3;

        void Awake()
        {
            slider = slider ?? GetComponent<Slider>();
            fillImg = fillImg ?? slider.fillRect.GetComponent<Image>();
        }

        void OnValidate()
        {
            slider = slider ?? GetComponent<Slider>();
            fillImg = fillImg ?? slider.fillRect.GetComponent<Image>();
        }

        // Update is called once per frame
        void Update()
        {
            if (!Application.isPlaying)
            {
                SliderColor(slider.value);
            }
        }

        public void SliderColor(float v)
        {
            fillImg = fillImg ?? slider.fillRect.GetComponent<Image>();
            // Each half of the range spans one Lerp: a v of 0.25 gives the midpoint of c1 and c2,
            // and a v of 0.75 gives the midpoint of c2 and c3. Lerp clamps, so values outside 0–1
            // give the end colors.
            if (v <= 0.5f)
            {
                fillImg.color = Color.Lerp(c1, c2, v * 2);
            }
            else
            {
                fillImg.color = Color.Lerp(c2, c3, (v - 0.5f) * 2);
            }
        }
    }
}
