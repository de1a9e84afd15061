using UnityEngine;

/// <summary>
/// ExecuteAlways lets Update run in edit mode, so the live preview refreshes without entering Play
/// mode.
/// </summary>
[ExecuteAlways]
[RequireComponent(typeof(MeshRenderer))]
public class FurnitureVisuals : MonoBehaviour
{
    // ID Свойств кешируются, чтобы шейдер работал быстро
    private static readonly int AtlasRectProp = Shader.PropertyToID("_AtlasRect");
    private static readonly int MetallicProp = Shader.PropertyToID("_Metallic");
    private static readonly int SmoothnessProp = Shader.PropertyToID("_Smoothness");
    private static readonly int EmissionColorProp = Shader.PropertyToID("_EmissionColor");

    [Header("Live Preview (Только для настройки в редакторе)")]
    public bool enableLivePreview = false;
    public FurnitureItemSO previewItem;

    private MeshRenderer _meshRenderer;
    private MaterialPropertyBlock _mpb;

    private void Awake()
    {
        _meshRenderer = GetComponent<MeshRenderer>();
        _mpb = new MaterialPropertyBlock();
    }

    // Превью применяется только в редакторе (когда игра не запущена)
    private void Update()
    {
        if (!Application.isPlaying && enableLivePreview && previewItem != null)
        {
            // Runs every editor frame while enabled, reapplying the first style of each slot.
            ApplyDefaultColors(previewItem);
        }
    }

    // Применить стиль ткани к конкретному слоту (индексу)
    public void ApplyStyleToSlot(int slotIndex, AtlasStyleSO style)
    {
        if (style == null) return;

        // Covers calls made before Awake has run on this component.
        if (_mpb == null) _mpb = new MaterialPropertyBlock();
        if (_meshRenderer == null) _meshRenderer = GetComponent<MeshRenderer>();

        // Защита от ошибок, если в префабе слотов меньше, чем мы хотим настроить
        if (slotIndex < 0 || slotIndex >= _meshRenderer.sharedMaterials.Length)
            return;

        // 1. Считываем текущие настройки этого конкретного материала (слота)
        _meshRenderer.GetPropertyBlock(_mpb, slotIndex);

        // 2. Записываем наши данные из SO
        _mpb.SetVector(AtlasRectProp, style.atlasRect);
        _mpb.SetFloat(MetallicProp, style.metallic);
        _mpb.SetFloat(SmoothnessProp, style.smoothness);

        // Включаем эмиссию только если у стиля стоит галочка
        Color targetEmission = style.useEmission ? style.emissionColor : Color.black;
        _mpb.SetColor(EmissionColorProp, targetEmission);

        // 3. Записываем обратно
        _meshRenderer.SetPropertyBlock(_mpb, slotIndex);
    }

    // Метод помощник: быстро применить дефолтные цвета вообще всем слотам из ScriptableObject
    public void ApplyDefaultColors(FurnitureItemSO itemData)
    {
        if (itemData == null || itemData.configurableSlots == null) return;

        for (int i = 0; i < itemData.configurableSlots.Count; i++)
        {
            // Slots with no styles keep whatever property block they already have.
            if (itemData.configurableSlots[i].availableStyles.Count > 0)
            {
                // Берем самый первый цвет из списка вариантов для этого слота
                ApplyStyleToSlot(i, itemData.configurableSlots[i].availableStyles[0]);
            }
        }
    }
}
