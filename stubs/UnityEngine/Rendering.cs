// Stand-in for the Unity engine, written from what the game's scripts call: meshes, renderers and
// the camera's projection. Nothing is drawn; what would be drawn is kept for the host's screen.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] v = new Vector3[0];
        Vector2[] u = new Vector2[0];
        int[] t = new int[0];

        // Each getter returns a copy, as the engine's do.
        public Vector3[] vertices { get => (Vector3[])v.Clone(); set => v = (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])u.Clone(); set => u = (Vector2[])value.Clone(); }
        public int[] triangles { get => (int[])t.Clone(); set => t = (int[])value.Clone(); }
        public int vertexCount => v.Length;

        public void Clear()
        {
            v = new Vector3[0];
            u = new Vector2[0];
            t = new int[0];
        }

        // Bounds and normals serve rendering only; the centre of the bounds is taken from the vertices.
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }

        internal Vector3 center => v.Length == 0 ? new Vector3() : new Vector3(
            (v.Min(p => p.x) + v.Max(p => p.x)) / 2, (v.Min(p => p.y) + v.Max(p => p.y)) / 2, (v.Min(p => p.z) + v.Max(p => p.z)) / 2);
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class Material : Object { }

    public class Renderer : Component
    {
        public Material material { get; set; }
        public bool enabled { get; set; } = true;
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        internal float width;
        internal readonly Vector3[] positions = new Vector3[2];
        public void SetWidth(float start, float end) => width = start;
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class GUIText : Behaviour
    {
        public string text { get; set; }
    }

    // A perspective camera with a 60 degree field of view on an 800 x 600 screen whose (0, 0) is the
    // bottom left; it looks along its local +z.
    public class Camera : Behaviour
    {
        internal const float Width = 800, Height = 600;
        static readonly float halfHeight = (float)Math.Tan(Math.PI / 6);

        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera")
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        public float nearClipPlane => 0.3f;

        // z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float h = p.z * halfHeight;
            var local = new Vector3((p.x / Width * 2 - 1) * h * Width / Height, (p.y / Height * 2 - 1) * h, p.z);
            return transform.rotation * local + transform.position;
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = transform.rotation.inverse * (p - transform.position);
            float h = l.z * halfHeight;
            return new Vector3((l.x / (h * Width / Height) + 1) * Width / 2, (l.y / h + 1) * Height / 2, l.z);
        }
    }
}
