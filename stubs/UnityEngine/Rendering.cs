// Stand-in for the Unity engine's rendering: renderers, materials and property blocks hold what a
// player would see, with no renderer behind them; the camera projects through a perspective view.
using System;
using System.Collections.Generic;
using System.Linq;
using EngineStandIn;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { On, ShadowsOnly }
}

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly List<string> _properties = new List<string>();

        public static Shader Find(string name) => new Shader { name = name };

        /// <summary>One id per property name.</summary>
        public static int PropertyToID(string name)
        {
            if (!_properties.Contains(name)) _properties.Add(name);
            return _properties.IndexOf(name);
        }

        internal static string PropertyName(int id) => _properties[id];
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; name = source.name; }
    }

    public class MaterialPropertyBlock
    {
        internal readonly SortedDictionary<int, object> values = new SortedDictionary<int, object>();

        public void SetVector(int id, Vector4 value) => values[id] = value;
        public void SetFloat(int id, float value) => values[id] = value;
        public void SetColor(int id, Color value) => values[id] = value;
        public Vector4 GetVector(int id) => values.TryGetValue(id, out object v) ? (Vector4)v : default;
        public float GetFloat(int id) => values.TryGetValue(id, out object v) ? (float)v : 0f;
        public Color GetColor(int id) => values.TryGetValue(id, out object v) ? (Color)v : default;

        public override string ToString() => string.Join(", ", values.Select(p => Shader.PropertyName(p.Key) + "=" + p.Value));
    }

    public class Sprite : Object { }

    public class Texture2D : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        public ShadowCastingMode shadowCastingMode = ShadowCastingMode.On;
        /// <summary>One entry per material slot.</summary>
        public Material[] sharedMaterials = new Material[1];
        private bool _ownMaterial;
        private readonly Dictionary<int, MaterialPropertyBlock> _blocks = new Dictionary<int, MaterialPropertyBlock>();

        /// <summary>The first slot's material, copied for this renderer on first use.</summary>
        public Material material
        {
            get
            {
                if (!_ownMaterial && sharedMaterials[0] != null) sharedMaterials[0] = new Material(sharedMaterials[0]);
                _ownMaterial = true;
                return sharedMaterials[0];
            }
            set
            {
                sharedMaterials[0] = value;
                _ownMaterial = true;
            }
        }

        /// <summary>The object's own box: a unit cube under its transform.</summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);

        public void GetPropertyBlock(MaterialPropertyBlock block, int materialIndex)
        {
            block.values.Clear();
            if (!_blocks.TryGetValue(materialIndex, out MaterialPropertyBlock kept)) return;
            foreach (var pair in kept.values) block.values[pair.Key] = pair.Value;
        }

        public void SetPropertyBlock(MaterialPropertyBlock block, int materialIndex)
        {
            MaterialPropertyBlock copy = new MaterialPropertyBlock();
            foreach (var pair in block.values) copy.values[pair.Key] = pair.Value;
            _blocks[materialIndex] = copy;
        }

        /// <summary>What a player sees of it, for the host's listing.</summary>
        public override string ToString() =>
            $"renderer {(enabled ? "on" : "off")}, shadows {shadowCastingMode}, colour {sharedMaterials[0]?.color}"
            + string.Concat(_blocks.OrderBy(p => p.Key).Select(p => $", slot {p.Key} [{p.Value}]"));
    }

    public class MeshRenderer : Renderer { }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main => Host.Objects
            .Where(go => go.activeInHierarchy && go.CompareTag("MainCamera"))
            .Select(go => go.GetComponent<Camera>())
            .FirstOrDefault(c => c != null && c.enabled);

        private float TanHalfView => MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
        private float Aspect => (float)Screen.width / Screen.height;

        /// <summary>A ray from the camera through a screen pixel, (0, 0) at the bottom left.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 view = new Vector3((position.x / Screen.width * 2f - 1f) * TanHalfView * Aspect,
                (position.y / Screen.height * 2f - 1f) * TanHalfView, 1f);
            return new Ray(transform.position, transform.rotation * view);
        }

        /// <summary>Pixels, with z the depth in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 view = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((view.x / (view.z * TanHalfView * Aspect) + 1f) * 0.5f * Screen.width,
                (view.y / (view.z * TanHalfView) + 1f) * 0.5f * Screen.height, view.z);
        }
    }

    /// <summary>The scene view's drawing: each wire cube is recorded in world space for the host.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.Identity;

        public static void DrawWireCube(Vector3 center, Vector3 size) =>
            Host.WireCubes.Add(new WireCube(matrix.MultiplyPoint(center), Vector3.Scale(matrix.scale, size), color));
    }
}
