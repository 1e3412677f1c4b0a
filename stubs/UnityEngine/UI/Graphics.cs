// Stand-in for Unity's UI Graphic, Text and Image (Unity is not available here): keep the text, colour, font size and
// sprite set on them.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;
        public int fontSize { get; set; } = 14;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }
}
