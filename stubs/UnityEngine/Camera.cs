// Stand-in for UnityEngine's Camera and Screen: not the engine; only what this game calls.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public float aspect => Screen.width / (float)Screen.height;

        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.tag == "MainCamera") return c;
                return null;
            }
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 p = transform.position;
            // This stub ignores rotation and always maps orthographically, whereas Unity applies
            // the camera's full transform and projection.
            return new Vector3(p.x + (v.x - 0.5f) * 2 * orthographicSize * aspect, p.y + (v.y - 0.5f) * 2 * orthographicSize, p.z + v.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
    }
}
