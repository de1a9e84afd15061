// Helpers that build a scene's objects as the editor would.
using System.Reflection;
using TMPro;
using UnityEngine;

public static class SceneParts
{
    public static GameObject Make(string name, Transform parent, Vector3 position)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        return go;
    }

    public static GameObject Cube(string name, Transform parent, Vector3 position, Vector3 scale)
    {
        GameObject go = GameObject.CreatePrimitive(PrimitiveType.Cube);
        go.name = name;
        go.transform.SetParent(parent, false);
        go.transform.localPosition = position;
        go.transform.localScale = scale;
        return go;
    }

    public static Transform Ui(string name, Transform parent, Vector2 size)
    {
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        ((RectTransform)go.transform).sizeDelta = size;
        return go.transform;
    }

    public static TextMeshProUGUI Text(string name, Transform parent) =>
        Ui(name, parent, new Vector2(400f, 80f)).gameObject.AddComponent<TextMeshProUGUI>();

    /// <summary>Sets a private [SerializeField] field, as the scene file does.</summary>
    public static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
