// Stand-in for Unity's Camera (Unity is not available here): keeps its settings; Camera.main is the first enabled
// camera tagged "MainCamera"; WorldToScreenPoint projects with the transform, fieldOfView and the Screen size.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float m_fieldOfView = 60f;
        float m_farClipPlane = 1000f;
        bool m_orthographic;
        float m_orthographicSize = 5f;

        public float fieldOfView { get { return m_fieldOfView; } set { m_fieldOfView = value; } }
        public float farClipPlane { get { return m_farClipPlane; } set { m_farClipPlane = value; } }
        public bool orthographic { get { return m_orthographic; } set { m_orthographic = value; } }

        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // x and y in pixels from the bottom left of the screen, z the depth in front of the camera
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float width = Screen.width, height = Screen.height;
            float halfHeight = m_orthographic ? m_orthographicSize : local.z * (float)System.Math.Tan(m_fieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfWidth = halfHeight * width / height;
            return new Vector3((local.x / halfWidth * 0.5f + 0.5f) * width, (local.y / halfHeight * 0.5f + 0.5f) * height, local.z);
        }
    }
}
