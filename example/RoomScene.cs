// The room scene (build index 1), as its scene file would hold it: the room, the camera, the shop,
// the edit panel and palette, the furniture assets and their prefabs; the item assets are registered
// with the asset database, one more (the table) than the shop's list holds.
using System.Collections.Generic;
using EngineStandIn;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneParts;

public static class RoomScene
{
    public const int FloorLayer = 8, WallLayer = 9, FurnitureLayer = 10;

    public static void Build()
    {
        Transform prefabs = new GameObject("Prefabs").transform;
        prefabs.gameObject.SetActive(false);

        GameObject camera = Make("Main Camera", null, Vector3.zero);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraController>();

        Transform centre = Make("RoomCenter", null, Vector3.zero).transform;
        Cube("Floor", null, new Vector3(0f, -0.1f, 0f), new Vector3(10f, 0.2f, 10f)).layer = FloorLayer;
        GameObject north = Wall("WallNorth", new Vector3(0f, 1.5f, 5f), new Vector3(10f, 3f, 0.2f));
        GameObject south = Wall("WallSouth", new Vector3(0f, 1.5f, -5f), new Vector3(10f, 3f, 0.2f));
        GameObject east = Wall("WallEast", new Vector3(5f, 1.5f, 0f), new Vector3(0.2f, 3f, 10f));
        GameObject west = Wall("WallWest", new Vector3(-5f, 1.5f, 0f), new Vector3(0.2f, 3f, 10f));
        RoomVisibilityController visibility = Make("RoomVisibility", null, Vector3.zero).AddComponent<RoomVisibilityController>();
        visibility.roomCenter = centre;
        visibility.walls = new[] { north, south, east, west };
        visibility.pillars = new[]
        {
            Pillar("PillarNE", 5f, 5f, north, east), Pillar("PillarNW", -5f, 5f, north, west),
            Pillar("PillarSE", 5f, -5f, south, east), Pillar("PillarSW", -5f, -5f, south, west),
        };
        Cube("Ceiling", null, new Vector3(0f, 3.1f, 0f), new Vector3(10f, 0.2f, 10f)).AddComponent<CeilingVisibility>();

        Make("EventSystem", null, Vector3.zero).AddComponent<EventSystem>();
        Transform canvas = Ui("Canvas", null, new Vector2(1080f, 1920f));
        canvas.gameObject.AddComponent<Canvas>();
        GameObject shopPanel = Ui("ShopPanel", canvas, new Vector2(1000f, 1200f)).gameObject;
        Transform content = Ui("Content", shopPanel.transform, new Vector2(900f, 1100f));
        shopPanel.SetActive(false);
        Button("ShopButton", canvas).onClick.AddListener(() => shopPanel.SetActive(true));

        FurnitureController builder = Make("FurnitureController", null, Vector3.zero).AddComponent<FurnitureController>();
        builder.floorLayer = 1 << FloorLayer;
        builder.wallLayer = 1 << WallLayer;
        builder.furnitureLayer = 1 << FurnitureLayer;
        GameObject editPanel = Ui("EditPanel", canvas, new Vector2(600f, 120f)).gameObject;
        Button("Move", editPanel.transform).onClick.AddListener(builder.SelectMoveTool);
        Button("Rotate", editPanel.transform).onClick.AddListener(builder.SelectRotateTool);
        Button rotate90 = Button("Rotate90", editPanel.transform);
        rotate90.onClick.AddListener(builder.Rotate90Degrees);
        Button("Confirm", editPanel.transform).onClick.AddListener(builder.ConfirmPlacement);
        Button("Cancel", editPanel.transform).onClick.AddListener(builder.CancelPlacement);
        Set(builder, "shopPanel", shopPanel);
        Set(builder, "editPanel", editPanel);
        Set(builder, "rotate90Button", rotate90.gameObject);

        FurniturePaletteUI palette = Make("PaletteUI", null, Vector3.zero).AddComponent<FurniturePaletteUI>();
        palette.palettePanel = Ui("PalettePanel", canvas, new Vector2(800f, 140f)).gameObject;
        palette.palettePanel.AddComponent<ScrollRect>();
        palette.colorsContainer = Ui("ColorsContainer", palette.palettePanel.transform, new Vector2(600f, 100f));
        palette.colorBtnTemplate = Button("Swatch", prefabs).gameObject;
        palette.tabsPanel = Ui("TabsPanel", canvas, new Vector2(800f, 100f)).gameObject;
        palette.tabsContainer = Ui("TabsContainer", palette.tabsPanel.transform, new Vector2(800f, 100f));
        palette.tabBtnTemplate = Button("Tab", prefabs).gameObject;
        Text("Label", palette.tabBtnTemplate.transform);
        palette.palettePanel.SetActive(false);
        palette.tabsPanel.SetActive(false);
        builder.paletteUI = palette;

        ShopManager shop = Make("ShopManager", null, Vector3.zero).AddComponent<ShopManager>();
        shop.builder = builder;
        shop.buttonTemplate = Button("ItemButton", prefabs).gameObject;
        shop.contentPanel = content;
        shop.items = new List<FurnitureItemSO>
        {
            Item("Sofa", prefabs, false, new Vector3(2f, 1f, 1f), Vector3.zero,
                Slot("Frame", Style("Oak", 0f, 0.3f, new Vector4(0.5f, 0.5f, 0f, 0f)), Style("Steel", 1f, 0.8f, new Vector4(0.5f, 0.5f, 0.5f, 0f))),
                Slot("Cushions", Style("Grey", 0f, 0.2f, new Vector4(0.5f, 0.5f, 0f, 0.5f)), Style("Red", 0f, 0.2f, new Vector4(0.5f, 0.5f, 0.5f, 0.5f)))),
            Item("Lamp", prefabs, true, new Vector3(0.6f, 0.6f, 0.2f), new Vector3(0f, 0f, 0.1f),
                Slot("Shade", Style("Warm", 0f, 0.5f, new Vector4(1f, 1f, 0f, 0f), true), Style("Off", 0f, 0.5f, new Vector4(1f, 1f, 0f, 0f))))
        };
        FurnitureItemSO table = Item("Table", prefabs, false, new Vector3(1.2f, 0.8f, 0.8f), Vector3.zero,
            Slot("Top", Style("Walnut", 0f, 0.4f, new Vector4(0.5f, 0.5f, 0f, 0f)), Style("Glass", 0f, 0.9f, new Vector4(0.5f, 0.5f, 0.5f, 0f))));
        foreach (FurnitureItemSO item in new List<FurnitureItemSO>(shop.items) { table })
        {
            Host.RegisterAsset("Assets/Furniture/" + item.name + ".asset", item);
        }
    }

    private static GameObject Wall(string name, Vector3 position, Vector3 size)
    {
        GameObject wall = Cube(name, null, position, size);
        wall.layer = WallLayer;
        return wall;
    }

    private static PillarData Pillar(string name, float x, float z, GameObject wall1, GameObject wall2) => new PillarData
    {
        pillarObject = Cube(name, null, new Vector3(x, 1.5f, z), new Vector3(0.4f, 3f, 0.4f)),
        connectedWall1 = wall1,
        connectedWall2 = wall2,
    };

    private static Button Button(string name, Transform parent)
    {
        GameObject go = Ui(name, parent, new Vector2(120f, 100f)).gameObject;
        go.AddComponent<Image>();
        return go.AddComponent<Button>();
    }

    private static AtlasStyleSO Style(string name, float metallic, float smoothness, Vector4 atlasRect, bool emission = false)
    {
        AtlasStyleSO style = ScriptableObject.CreateInstance<AtlasStyleSO>();
        style.name = style.styleName = name;
        style.uiIcon = new Sprite { name = name };
        style.metallic = metallic;
        style.smoothness = smoothness;
        style.atlasRect = atlasRect;
        style.useEmission = emission;
        return style;
    }

    private static FurnitureSlotData Slot(string name, params AtlasStyleSO[] styles) =>
        new FurnitureSlotData { slotName = name, availableStyles = new List<AtlasStyleSO>(styles) };

    /// <summary>The item asset and its prefab: one material per slot, a trigger box, a kinematic body.</summary>
    private static FurnitureItemSO Item(string name, Transform prefabs, bool onWall, Vector3 size, Vector3 centre, params FurnitureSlotData[] slots)
    {
        GameObject prefab = Make(name, prefabs, Vector3.zero);
        prefab.layer = FurnitureLayer;
        prefab.AddComponent<MeshRenderer>().sharedMaterials = System.Array.ConvertAll(slots, s => new Material(Shader.Find("Standard")) { name = s.slotName });
        BoxCollider box = prefab.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = size;
        box.center = centre;
        prefab.AddComponent<Rigidbody>().isKinematic = true;
        FurnitureObject piece = prefab.AddComponent<FurnitureObject>();
        piece.isWallObject = onWall;
        piece.obstacleLayers = 1 << FurnitureLayer;
        prefab.AddComponent<FurnitureVisuals>();

        FurnitureItemSO item = ScriptableObject.CreateInstance<FurnitureItemSO>();
        item.name = item.itemName = name;
        item.catalogIcon = new Sprite { name = name + "Icon" };
        item.prefabRef = new AssetReference(prefab);
        item.isWallObject = onWall;
        item.configurableSlots = new List<FurnitureSlotData>(slots);
        return item;
    }
}
