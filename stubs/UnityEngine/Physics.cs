namespace UnityEngine
{
    public static class Physics
    {
        internal static void Step(float dt) { }
    }
}
