using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ShopManager : MonoBehaviour
{
    [Header("Связи")]
    [Tooltip("Ссылка на скрипт управления строительством")]
    public FurnitureController builder;
    [Tooltip("Префаб UI-кнопки магазина")]
    public GameObject buttonTemplate;
    [Tooltip("Объект Content, внутри которого лежит Grid Layout Group")]
    public Transform contentPanel;

    [Header("Каталог мебели")]
    [Tooltip("Список всех карточек товаров (Scriptable Objects)")]
    public List<FurnitureItemSO> items; // Список всех ScriptableObjects товаров

    void Start()
    {
        GenerateShop();
    }

    public void GenerateShop()
    {
        // 1. Очищаем старые кнопки, если магазин перезаходят
        foreach (Transform child in contentPanel)
        {
            Destroy(child.gameObject);
        }

        // 2. Создаем новые кнопки по списку
        foreach (FurnitureItemSO item in items)
        {
            if (item == null) continue;

            GameObject buttonObj = Instantiate(buttonTemplate, contentPanel);

            // Ищем компонент Image НА ТОЙ ЖЕ КНОПКЕ, где лежит скрипт
            Image iconImage = buttonObj.GetComponent<Image>();

            if (iconImage != null && item.catalogIcon != null)
            {
                iconImage.sprite = item.catalogIcon;
            }

            // Ищем компонент Button
            Button btn = buttonObj.GetComponent<Button>();
            if (btn != null)
            {
                FurnitureItemSO itemToSelect = item;
                btn.onClick.AddListener(() =>
                {
                    builder.SelectFurnitureAndCloseShop(itemToSelect);
                });
            }
        }
    }

    [ContextMenu("Найти всю мебель в проекте")]
    private void FindAllFurnitureInProject()
    {
#if UNITY_EDITOR
        // 1. Ищем все ScriptableObject с типом FurnitureItemSO в папке Assets
        string[] guids = UnityEditor.AssetDatabase.FindAssets("t:FurnitureItemSO");

        foreach (string guid in guids)
        {
            string path = UnityEditor.AssetDatabase.GUIDToAssetPath(guid);
            FurnitureItemSO item = UnityEditor.AssetDatabase.LoadAssetAtPath<FurnitureItemSO>(path);

            if (item != null && !items.Contains(item))
            {
                items.Add(item);
            }
        }

        Debug.Log("ShopManager: Каталог мебели успешно обновлен автоматически!");
#endif
    }
}
