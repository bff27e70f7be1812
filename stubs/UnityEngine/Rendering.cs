// Stand-in for Unity's rendering types (Camera, Light, renderers, Mesh, Material, Shader, textures, sprites, quality
// and lighting settings, light probes, occlusion portals, gizmos, particle systems). They hold their state; nothing
// is drawn. SphericalHarmonicsL2 lives in Maths.cs.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum OpaqueSortMode { Default = 0, FrontToBack = 1, NoDistanceSort = 2 }
}

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> s_Enabled = new List<Camera>();

        /// <summary>The first enabled camera on an active object tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (var c in s_Enabled) if (!c.m_Destroyed && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public Rendering.OpaqueSortMode opaqueSortMode { get; set; }

        void OnEnable() { s_Enabled.Add(this); }
        void OnDisable() { s_Enabled.Remove(this); }
    }

    public sealed class Light : Behaviour
    {
    }

    public class Renderer : Component
    {
        Material m_Material;
        [NonSerialized] bool m_Instanced;

        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                Messages.Send(gameObject, value ? "OnBecameVisible" : "OnBecameInvisible", null);
            }
        }

        // Nothing is culled here: a renderer enabled on an active object is in view, and its scripts are told so.
        void OnEnable() { if (m_Enabled) Messages.Send(gameObject, "OnBecameVisible", null); }

        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; m_Instanced = false; } }

        /// <summary>This renderer's own material: on first read the shared one is copied, so changes touch this renderer only.</summary>
        public Material material
        {
            get
            {
                if (!m_Instanced && m_Material != null)
                {
                    m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    m_Instanced = true;
                }
                return m_Material;
            }
            set { sharedMaterial = value; }
        }

        /// <summary>World-space box: the mesh's box carried through the transform, or without a mesh a unit cube at the position, scaled.</summary>
        public Bounds bounds
        {
            get
            {
                var filter = GetComponent<MeshFilter>();
                var mesh = filter != null ? filter.sharedMesh : null;
                var s = transform.lossyScale;
                if (mesh == null || mesh.vertexCount == 0)
                    return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
                var local = mesh.LocalBounds();
                Vector3 lo = local.min, hi = local.max;
                var world = new Bounds(transform.TransformPoint(lo), Vector3.zero);
                for (int i = 1; i < 8; i++)
                    world.Encapsulate(transform.TransformPoint(new Vector3((i & 1) == 0 ? lo.x : hi.x, (i & 2) == 0 ? lo.y : hi.y, (i & 4) == 0 ? lo.z : hi.z)));
                return world;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Transform rootBone { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        int[] m_Triangles = new int[0];

        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
        /// <summary>Vertex indices, three per triangle.</summary>
        public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = (int[])(value ?? new int[0]).Clone(); } }
        public int vertexCount { get { return m_Vertices.Length; } }

        internal Bounds LocalBounds()
        {
            var b = new Bounds(m_Vertices.Length > 0 ? m_Vertices[0] : Vector3.zero, Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            return b;
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        /// <summary>The shader of that name. Nothing is drawn here, so every name stands for a shader.</summary>
        public static Shader Find(string name)
        {
            lock (s_Shaders)
            {
                if (!s_Shaders.TryGetValue(name, out var s) || s == null) s_Shaders[name] = s = new Shader { name = name };
                return s;
            }
        }
    }

    /// <summary>A material: its shader and the property values set on it (colours and vectors, floats and ints).</summary>
    public class Material : Object
    {
        Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        public Material(Shader shader) { this.shader = shader; }

        /// <summary>A copy of another material: shader, name and property values.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
            m_Floats = new Dictionary<string, float>(source.m_Floats);
        }

        internal override object MemberwiseCloneObject()
        {
            var copy = (Material)base.MemberwiseCloneObject();
            copy.m_Vectors = new Dictionary<string, Vector4>(m_Vectors);
            copy.m_Floats = new Dictionary<string, float>(m_Floats);
            return copy;
        }

        public Shader shader { get; set; }

        /// <summary>The "_Color" property.</summary>
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetColor(string name, Color value) { m_Vectors[name] = value; }
        public Color GetColor(string name) { return GetVector(name); }
        public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; }
        public Vector4 GetVector(string name) { return m_Vectors.TryGetValue(name, out var v) ? v : default(Vector4); }
        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public float GetFloat(string name) { return m_Floats.TryGetValue(name, out var v) ? v : 0f; }
        /// <summary>Stored as a float, as Unity does.</summary>
        public void SetInt(string name, int value) { m_Floats[name] = value; }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
    }

    public enum AnisotropicFiltering { Disable = 0, Enable = 1, ForceEnable = 2 }

    public static class QualitySettings
    {
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
        /// <summary>Mipmap levels dropped from every texture (0 = full resolution).</summary>
        public static int masterTextureLimit { get; set; }
        /// <summary>Multisample count: 0, 2, 4 or 8.</summary>
        public static int antiAliasing { get; set; }
    }

    public sealed class LightProbeGroup : Behaviour
    {
        Vector3[] m_Positions = new Vector3[0];

        /// <summary>Probe positions, local to the group's transform.</summary>
        public Vector3[] probePositions { get { return (Vector3[])m_Positions.Clone(); } set { m_Positions = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
    }

    /// <summary>The baked light probes of the loaded scenes: positions and one spherical-harmonics value each.</summary>
    public sealed class LightProbes : Object
    {
        Vector3[] m_Positions;
        Rendering.SphericalHarmonicsL2[] m_Baked;

        /// <summary>The bake's side (host, scene authoring): probes at these world positions, with zero lighting until set.</summary>
        public LightProbes(Vector3[] positions)
        {
            m_Positions = (Vector3[])positions.Clone();
            m_Baked = new Rendering.SphericalHarmonicsL2[m_Positions.Length];
        }

        public Vector3[] positions { get { return (Vector3[])m_Positions.Clone(); } }
        public Rendering.SphericalHarmonicsL2[] bakedProbes { get { return (Rendering.SphericalHarmonicsL2[])m_Baked.Clone(); } set { m_Baked = (Rendering.SphericalHarmonicsL2[])value.Clone(); } }
        public int count { get { return m_Positions.Length; } }
    }

    public sealed class LightmapData
    {
        /// <summary>The lightmap's colour (intensity) texture.</summary>
        public Texture2D lightmapFar { get; set; }
        /// <summary>The lightmap's direction texture.</summary>
        public Texture2D lightmapNear { get; set; }
    }

    public static class LightmapSettings
    {
        public static LightProbes lightProbes { get; set; }
        public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }

    public sealed class OcclusionPortal : Component
    {
        public bool open { get; set; }
    }

    /// <summary>Editor gizmos: the drawing state is kept, and each line is printed in world space instead of drawn.</summary>
    public static class Gizmos
    {
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static void DrawLine(Vector3 from, Vector3 to) { Debug.Log("Gizmos.DrawLine " + matrix.MultiplyPoint3x4(from) + " " + matrix.MultiplyPoint3x4(to)); }
    }

    public sealed class ParticleSystem : Component
    {
        [NonSerialized] bool m_Playing;

        public float startSize { get; set; } = 1f;
        public bool isPlaying { get { return m_Playing; } }

        /// <summary>Plays this system and the particle systems below it.</summary>
        public void Play() { foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) p.m_Playing = true; }
        /// <summary>Stops this system and the particle systems below it.</summary>
        public void Stop() { foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) p.m_Playing = false; }
        /// <summary>Removes the live particles; none are simulated here, so nothing is left to remove.</summary>
        public void Clear() { }
    }
}
