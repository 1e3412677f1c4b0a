// Stand-in for Unity's UI ScrollRect (Unity is not available here): keeps the content it scrolls.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public RectTransform content { get; set; }
    }
}
