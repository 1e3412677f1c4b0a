// Stand-in for Unity's Canvas and CanvasGroup (Unity is not available here): keep the camera and alpha set on them.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}
