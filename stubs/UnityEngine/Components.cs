// Stand-in for Unity's built-in components and assets (renderers, materials, particle systems,
// audio, cameras, colliders, meshes, text assets, gizmos, immediate-mode GUI). There is no renderer
// or audio device: each keeps the values set on it; a particle system or audio source only keeps
// whether, and since when, it plays.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Gives a shader for any name, while Unity's Shader.Find returns null when no shader of
        /// that name exists.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> mColors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector2> mOffsets = new Dictionary<string, Vector2>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            mColors = new Dictionary<string, Color>(source.mColors);
            mOffsets = new Dictionary<string, Vector2>(source.mOffsets);
        }
        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string property, Color value) { mColors[property] = value; }
        public Color GetColor(string property) => mColors.TryGetValue(property, out Color c) ? c : Color.white;
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public void SetTextureOffset(string property, Vector2 offset) { mOffsets[property] = offset; }
        public Vector2 GetTextureOffset(string property) => mOffsets.TryGetValue(property, out Vector2 o) ? o : Vector2.zero;
    }

    public class Renderer : Component
    {
        public Material mSharedMaterial;
        bool mOwnsMaterial;
        public bool enabled = true;
        public Material sharedMaterial { get => mSharedMaterial; set { mSharedMaterial = value; mOwnsMaterial = false; } }
        /// <summary>The first read gives the renderer its own copy of its shared material.</summary>
        public Material material
        {
            get
            {
                if (!mOwnsMaterial && mSharedMaterial != null)
                {
                    mSharedMaterial = new Material(mSharedMaterial) { name = mSharedMaterial.name + " (Instance)" };
                    mOwnsMaterial = true;
                }
                return mSharedMaterial;
            }
            set { mSharedMaterial = value; mOwnsMaterial = true; }
        }
    }

    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public float duration = 5f;
        public Color startColor = Color.white;
        double mPlayedAt = -1;
        public bool isPlaying => mPlayedAt >= 0 && Engine.sTime - mPlayedAt < duration;
        public void Play() { mPlayedAt = Engine.sTime; }
        public void Stop() { mPlayedAt = -1; }
        /// <summary>
        /// Does nothing here, while Unity's Simulate advances the particles by t seconds.
        /// </summary>
        public void Simulate(float t) { }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1;
        public float volume = 1;
        public bool mute;
        public bool loop;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop or Pause, with or without a clip; in Unity it turns
        /// false when the clip ends, and it never turns true without a clip.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
    }

    /// <summary>An orthographic camera: screen pixels map to world units through its own transform.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public bool orthographic = true;
        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.FindAll(typeof(Camera)))
                    if (((Camera)o).CompareTag("MainCamera") && ((Camera)o).enabled) return (Camera)o;
                return null;
            }
        }
        public float aspect => (float)Screen.width / Screen.height;
        float unitsPerPixel => orthographicSize * 2 / Screen.height;
        public Vector3 ScreenToWorldPoint(Vector3 p) =>
            transform.TransformPoint(new Vector3((p.x - Screen.width / 2f) * unitsPerPixel, (p.y - Screen.height / 2f) * unitsPerPixel, p.z));
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 local = transform.InverseTransformPoint(p);
            return new Vector3(local.x / unitsPerPixel + Screen.width / 2f, local.y / unitsPerPixel + Screen.height / 2f, local.z);
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal Vector3 worldCenter => transform.TransformPoint(center);
        internal float worldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
    }

    /// <summary>What a non-trigger contact hands to OnCollisionEnter, Stay and Exit.</summary>
    public class Collision
    {
        public Collision(Collider other) { collider = other; }
        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector3[] normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        public Color[] colors = new Color[0];
        public Vector4[] tangents = new Vector4[0];
        public int vertexCount => vertices.Length;
        public Rendering.IndexFormat indexFormat = Rendering.IndexFormat.UInt16;
        public void Optimize() { }
        public void OptimizeIndexBuffers() { }
        /// <summary>
        /// Leaves colors and tangents as they were, while Unity's Mesh.Clear empties all vertex
        /// data.
        /// </summary>
        public void Clear()
        {
            vertices = normals = new Vector3[0];
            uv = new Vector2[0];
            triangles = new int[0];
        }
        /// <summary>Each vertex normal is the normalized sum of the face normals around it.</summary>
        public void RecalculateNormals()
        {
            var sums = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                Vector3 a = vertices[triangles[i]], b = vertices[triangles[i + 1]], c = vertices[triangles[i + 2]];
                Vector3 n = Vector3.Cross(b - a, c - a);
                sums[triangles[i]] += n;
                sums[triangles[i + 1]] += n;
                sums[triangles[i + 2]] += n;
            }
            for (int i = 0; i < sums.Length; i++) sums[i] = sums[i].normalized;
            normals = sums;
        }
        /// <summary>
        /// Keeps no bounds at all; Unity recalculates the mesh's bounding box here.
        /// </summary>
        public void RecalculateBounds() { }
    }

    public struct Plane
    {
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public void Set3Points(Vector3 a, Vector3 b, Vector3 c)
        {
            normal = Vector3.Normalize(Vector3.Cross(b - a, c - a));
            distance = -Vector3.Dot(normal, a);
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        /// <summary>
        /// Gives the shared mesh itself; in Unity, reading mesh first makes the filter its own
        /// copy.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class AnimationClip : Object { }

    public class AnimationState
    {
        public float time { get; set; }
    }

    /// <summary>Keeps its clip and each clip's time; Play and Sample pose nothing.</summary>
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        readonly Dictionary<string, AnimationState> mStates = new Dictionary<string, AnimationState>();
        public AnimationState this[string name] => mStates.TryGetValue(name, out AnimationState s) ? s : mStates[name] = new AnimationState();
        public bool Play() => clip != null;
        public void Sample() { }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    /// <summary>A gizmo drawn in the scene view: a line (From to To) or a sphere or cube (at From).</summary>
    public struct GizmoDrawing
    {
        public string kind;
        public Vector3 from, to;
        public float radius;
        public Color color;
    }

    /// <summary>Keeps what OnDrawGizmos drew since Engine.DrawGizmos last cleared it.</summary>
    public static class Gizmos
    {
        public static readonly List<GizmoDrawing> drawings = new List<GizmoDrawing>();
        public static Color color { get; set; } = Color.white;
        static void Add(string kind, Vector3 from, Vector3 to, float radius) =>
            drawings.Add(new GizmoDrawing { kind = kind, from = from, to = to, radius = radius, color = color });
        public static void DrawLine(Vector3 from, Vector3 to) { Add("line", from, to, 0); }
        public static void DrawRay(Vector3 from, Vector3 direction) { Add("line", from, from + direction, 0); }
        public static void DrawSphere(Vector3 center, float radius) { Add("sphere", center, center, radius); }
        public static void DrawWireSphere(Vector3 center, float radius) { Add("wiresphere", center, center, radius); }
        public static void DrawWireCube(Vector3 center, Vector3 size) { Add("wirecube", center, size, 0); }
    }

    public sealed class GUILayoutOption { }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) => new GUILayoutOption();
        public static GUILayoutOption Height(float height) => new GUILayoutOption();
        public static void Box(string text, params GUILayoutOption[] options) { }
        /// <summary>
        /// Always false here, while Unity's returns true on the frame the button is clicked.
        /// </summary>
        public static bool Button(string text, params GUILayoutOption[] options) => false;
    }
}

namespace UnityEngine.Rendering
{
    public enum IndexFormat { UInt16, UInt32 }
}
