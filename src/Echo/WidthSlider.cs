/*
 * Each LateUpdate, including edit mode, sets the RectTransform width to MinWidth plus Value times
 * the range; 0..100 at 0.25 gives 25.
 */
using UnityEngine;

namespace Echo
{
    [RequireComponent(typeof(RectTransform)), ExecuteInEditMode]
    public class WidthSlider : MonoBehaviour
    {
        public float MinWidth;
        public float MaxWidth = 100;

        [Range(0, 1)]
        public float Value = 1;

        void LateUpdate()
        {
            RectTransform rt = transform as RectTransform;
            float width = (MaxWidth - MinWidth) * Value + MinWidth;
            rt.sizeDelta = new Vector2(width, rt.sizeDelta.y);
        }
    }
}
