// Stand-in for Unity's built-in components Camera, Collider, BoxCollider, Renderer and SpriteRenderer
// (engine, not rebuilt): nothing is drawn; they hold their settings, and the orthographic Camera converts between
// world points and screen pixels (Screen.width x Screen.height).
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Stubs.Loop.AllGameObjects())
                {
                    if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled) return c;
                }
                return null;
            }
        }

        // Screen pixels per world unit: the camera's height (2 * orthographicSize) fills the screen height.
        private float PixelsPerUnit
        {
            get { return orthographicSize > 0f ? Screen.height / (2f * orthographicSize) : 1f; }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float ppu = PixelsPerUnit;
            return new Vector3(
                (position.x - cam.x) * ppu + Screen.width * 0.5f,
                (position.y - cam.y) * ppu + Screen.height * 0.5f,
                position.z - cam.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float ppu = PixelsPerUnit;
            return new Vector3(
                (position.x - Screen.width * 0.5f) / ppu + cam.x,
                (position.y - Screen.height * 0.5f) / ppu + cam.y,
                cam.z + position.z);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }
}
