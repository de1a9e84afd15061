using UnityEngine;

[CreateAssetMenu(fileName = "NewAtlasStyle", menuName = "Furniture/Atlas Style")]
public class AtlasStyleSO : ScriptableObject
{
    public string styleName;
    public Sprite uiIcon;

    [Header("Материал")]
    [Range(0f, 1f)] public float metallic = 0f; // 0 = пластик, 1 = металл

    [Header("Эмиссия (Свечение)")]
    public bool useEmission = false;

    [Header("Для предпросмотра в редакторе")]
    public Texture2D previewAtlas; // Превью нужно для инспектора

    [Header("Координаты (Тайлинг 1,1)")]
    // X = Ширина, Y = Высота, Z = Сдвиг X, W = Сдвиг Y
    public Vector4 atlasRect = new Vector4(1f, 1f, 0f, 0f);
    [Range(0f, 1f)] public float smoothness = 0.5f;
    /// <summary>
    /// HDR colour, so values above 1 are allowed. It is sent only when useEmission is set;
    /// otherwise black is sent.
    /// </summary>
    [ColorUsage(false, true)] public Color emissionColor = Color.white; // Цвет для лампочек
}
