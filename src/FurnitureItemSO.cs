/*
 * Holds one catalog item's data: an Addressables prefab reference, a wall-placement flag, and a
 * list of material slots, each offering atlas styles, where a slot's list index is meant to match
 * the material index on the mesh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;

[System.Serializable]
public class FurnitureSlotData
{
    public string slotName; // Например: "Каркас" или "Подушки"
    public List<AtlasStyleSO> availableStyles;
}

[CreateAssetMenu(fileName = "NewFurnitureItem", menuName = "Furniture/Furniture Item")]
public class FurnitureItemSO : ScriptableObject
{
    public string itemName;
    public Sprite catalogIcon;

    public AssetReference prefabRef;

    public bool isWallObject;

    [Header("Настройка деталей (Слоты материалов)")]
    [Tooltip("Элемент 0 = Материал 0 (например, Каркас). Элемент 1 = Материал 1 (Подушки).")]
    public List<FurnitureSlotData> configurableSlots;
}
