// Stand-in for the Unity Editor's part, which the editor itself would do: the play flag, edit mode,
// the asset database over the assets a scene registers by path, the inspector, context menus and
// the scene view's gizmos and debug lines. Plainly, from what the game's editor-only code calls.
// Not a Unity name, but for UnityEditor.AssetDatabase.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace EngineStandIn
{
    public record struct WireCube(Vector3 Center, Vector3 Size, Color Color);

    public record struct Line(Vector3 Start, Vector3 End, Color Color);

    public static partial class Host
    {
        /// <summary>Application.isPlaying; the start is in play mode.</summary>
        public static bool IsPlaying = true;
        /// <summary>What the last DrawGizmos drew, in world space.</summary>
        public static readonly List<WireCube> WireCubes = new List<WireCube>();
        /// <summary>The Debug.DrawLine lines of the last frame.</summary>
        public static readonly List<Line> Lines = new List<Line>();

        private static readonly List<string> _assetPaths = new List<string>();
        private static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        /// <summary>In edit mode only scripts whose class has [ExecuteAlways] wake and run.</summary>
        private static bool Runs(Component c) =>
            IsPlaying || !(c is MonoBehaviour) || c.GetType().IsDefined(typeof(ExecuteAlways), true);

        /// <summary>Wakes every script not yet woken; they start on the next frame.</summary>
        public static void EnterPlayMode()
        {
            IsPlaying = true;
            foreach (GameObject go in Objects.Where(o => o.activeInHierarchy).ToArray())
            {
                foreach (Component c in go.components.Where(c => !c.awoken).ToArray()) Enable(c);
            }
        }

        /// <summary>Builds the scene again in edit mode.</summary>
        public static void LeavePlayMode()
        {
            IsPlaying = false;
            LoadScene(ActiveScene);
        }

        /// <summary>Registering a path again replaces its asset.</summary>
        public static void RegisterAsset(string path, Object asset)
        {
            if (!_assets.ContainsKey(path)) _assetPaths.Add(path);
            _assets[path] = asset;
        }

        internal static IEnumerable<(string guid, string path, Object asset)> Assets =>
            _assetPaths.Select((path, i) => (i.ToString("x32"), path, _assets[path]));

        /// <summary>
        /// The inspector: sets the field of the object's script that has it (a bool, a number, a
        /// vector of 2 to 4 numbers, or an asset by name), sends OnValidate and gives the new value.
        /// </summary>
        public static object Inspect(GameObject go, string fieldName, string[] values)
        {
            foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
            {
                FieldInfo field = Cloning.SerializedFields(script.GetType()).FirstOrDefault(f => f.Name == fieldName);
                if (field == null) continue;
                field.SetValue(script, Parse(field.FieldType, values));
                Send(script, "OnValidate");
                return field.GetValue(script);
            }
            throw new ArgumentException(fieldName);
        }

        private static object Parse(Type type, string[] values)
        {
            float N(int i) => float.Parse(values[i], CultureInfo.InvariantCulture);
            if (type == typeof(bool)) return bool.Parse(values[0]);
            if (type == typeof(int)) return (int)N(0);
            if (type == typeof(float)) return N(0);
            if (type == typeof(Vector2)) return new Vector2(N(0), N(1));
            if (type == typeof(Vector3)) return new Vector3(N(0), N(1), N(2));
            if (type == typeof(Vector4)) return new Vector4(N(0), N(1), N(2), N(3));
            if (typeof(Object).IsAssignableFrom(type))
            {
                return Assets.Select(a => a.asset).FirstOrDefault(a => type.IsInstanceOfType(a) && a.name == values[0])
                    ?? throw new ArgumentException(values[0]);
            }
            throw new ArgumentException(type.Name);
        }

        /// <summary>Runs the method marked [ContextMenu(item)] on the object's scripts.</summary>
        public static bool RunContextMenu(GameObject go, string item)
        {
            foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
            {
                for (Type t = script.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    MethodInfo method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.GetCustomAttribute<ContextMenu>()?.itemName == item);
                    if (method == null) continue;
                    method.Invoke(script, null);
                    return true;
                }
            }
            return false;
        }

        /// <summary>OnDrawGizmos on the scripts of active objects whose name starts with the prefix.</summary>
        public static List<WireCube> DrawGizmos(string prefix)
        {
            WireCubes.Clear();
            foreach (GameObject go in Objects.Where(o => o.activeInHierarchy && o.name.StartsWith(prefix)).ToArray())
            {
                foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
                {
                    Gizmos.color = Color.white;
                    Gizmos.matrix = Matrix4x4.Identity;
                    Send(script, "OnDrawGizmos");
                }
            }
            return WireCubes;
        }
    }
}

namespace UnityEditor
{
    using EngineStandIn;

    public static class AssetDatabase
    {
        /// <summary>A "t:TypeName" filter: the GUIDs of the assets of that type or one derived from it.</summary>
        public static string[] FindAssets(string filter)
        {
            string typeName = filter.Substring("t:".Length);
            return Host.Assets.Where(a => IsOfType(a.asset.GetType(), typeName)).Select(a => a.guid).ToArray();
        }

        public static string GUIDToAssetPath(string guid) => Host.Assets.FirstOrDefault(a => a.guid == guid).path ?? "";

        public static T LoadAssetAtPath<T>(string path) where T : Object => Host.Assets.FirstOrDefault(a => a.path == path).asset as T;

        private static bool IsOfType(Type type, string name) => type != null && (type.Name == name || IsOfType(type.BaseType, name));
    }
}
