/*
 * Builds the recolouring UI for the selected furniture. It makes one tab per configurable slot in
 * the item data. For the chosen slot it makes one swatch per style, and each swatch passes its
 * style to FurnitureVisuals.ApplyStyleToSlot. ShowColors starts at the first slot and rebuilds
 * both lists, while tab clicks rebuild only the swatches. The palette panel then fits its content
 * up to 90% of the canvas width and scrolls beyond that.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FurniturePaletteUI : MonoBehaviour
{
    [Header("UI Элементы: Палитра (Scroll View)")]
    public GameObject palettePanel;
    public Transform colorsContainer;
    public GameObject colorBtnTemplate;

    [Header("UI Элементы: Вкладки деталей")]
    public GameObject tabsPanel; 
    public Transform tabsContainer;
    public GameObject tabBtnTemplate; 

    private FurnitureObject _currentFurniture;
    private FurnitureVisuals _currentVisuals;
    private int _selectedSlotIndex = 0;

    public void ShowColors(FurnitureObject furniture)
    {
        // On null input the panels stay as they were.
        if (furniture == null || furniture.runtimeItemData == null) return;

        _currentVisuals = furniture.GetComponent<FurnitureVisuals>();

        // Hides both panels when the object has no FurnitureVisuals or no slots.
        if (_currentVisuals == null || furniture.runtimeItemData.configurableSlots.Count == 0)
        {
            HideColors();
            return;
        }

        _currentFurniture = furniture;
        _selectedSlotIndex = 0;

        GenerateTabs();
        // Shows the palette, or hides it when the first slot has no styles.
        ShowColorsForSlot(_selectedSlotIndex);

        // Tabs show only when there are two or more slots.
        tabsPanel.SetActive(furniture.runtimeItemData.configurableSlots.Count > 1); 
    }

    private void GenerateTabs()
    {
        foreach (Transform child in tabsContainer) Destroy(child.gameObject);

        for (int i = 0; i < _currentFurniture.runtimeItemData.configurableSlots.Count; i++)
        {
            // A copy made each pass, so every tab listener keeps its own index rather than the
            // loop's final value.
            int slotIndex = i; 
            string sName = _currentFurniture.runtimeItemData.configurableSlots[i].slotName;

            GameObject tabObj = Instantiate(tabBtnTemplate, tabsContainer);
            // Forces scale 1 regardless of the template or container.
            tabObj.transform.localScale = Vector3.one;

            TextMeshProUGUI txt = tabObj.GetComponentInChildren<TextMeshProUGUI>();
            if (txt != null) txt.text = sName;

            tabObj.GetComponent<Button>().onClick.AddListener(() => {
                _selectedSlotIndex = slotIndex;
                ShowColorsForSlot(_selectedSlotIndex);
            });
        }
    }

    private void ShowColorsForSlot(int slotIndex)
    {
        foreach (Transform child in colorsContainer) Destroy(child.gameObject);
        // Destroy takes effect at the end of the frame, so the old swatches leave the container now
        // and the layout below measures only the new ones.
        colorsContainer.DetachChildren();

        // slotIndex must be in range of configurableSlots. Both callers pass 0 or a tab's own
        // index.
        FurnitureSlotData currentSlot = _currentFurniture.runtimeItemData.configurableSlots[slotIndex];

        if (currentSlot.availableStyles == null || currentSlot.availableStyles.Count == 0)
        {
            palettePanel.SetActive(false);
            return;
        }

        palettePanel.SetActive(true);

        foreach (AtlasStyleSO style in currentSlot.availableStyles)
        {
            // Null entries get no swatch.
            if (style == null) continue;

            GameObject colorObj = Instantiate(colorBtnTemplate, colorsContainer);
            
            RectTransform rt = colorObj.GetComponent<RectTransform>();
            rt.localScale = Vector3.one;
            rt.localPosition = new Vector3(rt.localPosition.x, rt.localPosition.y, 0f);
            // Every swatch is forced to 100 by 100 before layout.
            rt.sizeDelta = new Vector2(100f, 100f); // Стандартный размер

            Image col = colorObj.GetComponent<Image>();
            if (col != null) 
            {
                col.sprite = style.uiIcon;
                col.color = new Color(col.color.r, col.color.g, col.color.b, 1f); 
            }

            Button btn = colorObj.GetComponent<Button>();
            AtlasStyleSO styleToApply = style;
            btn.onClick.AddListener(() => {
                if (_currentVisuals != null)
                {
                    // Applies the style to whichever slot was shown when the swatch was built.
                    _currentVisuals.ApplyStyleToSlot(slotIndex, styleToApply);
                }
            });
        }

        ResizePalettePanel(); 
    }

    private void ResizePalettePanel()
    {
        // Rebuilds layout now, so the container width already reflects the new swatches this
        // frame.
        Canvas.ForceUpdateCanvases();
        RectTransform containerRT = colorsContainer.GetComponent<RectTransform>();
        LayoutRebuilder.ForceRebuildLayoutImmediate(containerRT);

        float preferredWidth = containerRT.rect.width;
        
        Canvas parentCanvas = palettePanel.GetComponentInParent<Canvas>();
        // For example, a canvas 1000 wide allows 900. Content of 1200 gives a 900-wide panel with
        // scrolling on. Content of 600 gives a 600-wide panel with scrolling off.
        float maxAvailablePanelWidth = parentCanvas.GetComponent<RectTransform>().rect.width * 0.9f; 

        float finalWidth = Mathf.Min(preferredWidth, maxAvailablePanelWidth);

        RectTransform panelRT = palettePanel.GetComponent<RectTransform>();
        panelRT.sizeDelta = new Vector2(finalWidth, panelRT.sizeDelta.y);

        ScrollRect scroll = palettePanel.GetComponent<ScrollRect>();
        if(scroll != null) scroll.enabled = (preferredWidth > maxAvailablePanelWidth);
    }

    public void HideColors()
    {
        // Dropping the references makes swatch clicks after hiding do nothing.
        palettePanel.SetActive(false);
        tabsPanel.SetActive(false);
        _currentVisuals = null;
        _currentFurniture = null;
    }
}
