// The editor's jobs, E1 to E4, through the example's editor commands, and the rules they rest on.
using System;
using System.Linq;
using EngineStandIn;
using Player;
using UnityEngine;
using Xunit;
using static Scene;

public class EditorTests
{
    /// <summary>
    /// This menu command collects the project's furniture into the shop. E1 passes it twice, so the
    /// second run must add nothing.
    /// </summary>
    private const string FindAllFurniture = "menu ShopManager Найти всю мебель в проекте";

    private static TruckBedVisuals Bed => Get<TruckBedVisuals>("Truck");

    /// <summary>
    /// Reads the _Smoothness float that the named object's renderer holds for one material slot,
    /// through RoomTests.Slot.
    /// </summary>
    private static float Smoothness(string name, int slot) => RoomTests.Slot(Find(name).transform, slot, "_Smoothness");

    [Fact]
    public void E1_TheMenuAddsTheProjectsMissingItemsOnceAndTheShopOffersThem()
    {
        // Scene 1 is the room scene, the one RoomTests starts.
        Start(1);
        // After two runs the list holds each of the three items once, in this order.
        Assert.Contains("Каталог мебели успешно обновлен", Output(() => Do("edit", FindAllFurniture, FindAllFurniture)));
        Assert.Equal(new[] { "Sofa", "Lamp", "Table" }, Get<ShopManager>("ShopManager").items.Select(i => i.name));
        Do("play", "wait 0.1", "click ShopButton");
        // There is one shop button per item, so the third item gets its own button.
        Assert.Equal(3, Active("ItemButton(Clone)").Length);
        // Button indexes count from 1, so 3 picks the table, the third catalogue entry. The press
        // and release at the screen point place it.
        Do("click ItemButton(Clone) 3", "press 540 960", "release");
        Assert.Equal(0.4f, Find("Table(Clone)").transform.position.y, 3);
    }

    [Fact]
    public void E2_TheLivePreviewAppliesEachSlotsFirstStyleInEditMode()
    {
        Start(1);
        Do("edit", "add Sofa", "wait 0.1");
        // Before the preview is on, no style has been written, so slot 0 reads 0.
        Assert.Equal(0f, Smoothness("Sofa(Clone)", 0));
        Do("set Sofa(Clone) previewItem Sofa", "set Sofa(Clone) enableLivePreview true", "wait 0.1");
        // With the preview on, each slot takes its first style: 0.3 for slot 0 and 0.2 for slot 1.
        Assert.Equal(0.3f, Smoothness("Sofa(Clone)", 0));
        Assert.Equal(0.2f, Smoothness("Sofa(Clone)", 1));
    }

    [Fact]
    public void Preview_RewritesEveryEditFrameButNeverWhilePlaying()
    {
        Start(1);
        Do("edit", "add Sofa", "set Sofa(Clone) previewItem Sofa", "set Sofa(Clone) enableLivePreview true", "wait 0.1");
        FurnitureItemSO sofa = Get<ShopManager>("ShopManager").items[0];
        // Style 1 of slot 0 carries smoothness 0.8. Applied by hand, it shows only until the next
        // edit frame, when the preview writes the first style (0.3) back.
        Get<FurnitureVisuals>("Sofa(Clone)").ApplyStyleToSlot(0, sofa.configurableSlots[0].availableStyles[1]);
        Assert.Equal(0.8f, Smoothness("Sofa(Clone)", 0));
        Do("wait 0.1");
        Assert.Equal(0.3f, Smoothness("Sofa(Clone)", 0));
        // In play mode the preview no longer rewrites, so the hand-set 0.8 survives half a second
        // of frames.
        Do("play", "wait 0.1");
        Get<FurnitureVisuals>("Sofa(Clone)").ApplyStyleToSlot(0, sofa.configurableSlots[0].availableStyles[1]);
        Do("wait 0.5");
        Assert.Equal(0.8f, Smoothness("Sofa(Clone)", 0));
    }

    [Fact]
    public void E3_UniformScaleCopiesTheSizeAndPaddingXIntoYAndZ()
    {
        Start(0);
        // Padding is set first, then size. With uniformScale on, as it is unless switched off,
        // each set copies its x into y and z, so 0.3 reaches neither.
        Do("set Truck boxPadding 0.1 0.3 0.3", "set Truck boxSize 0.8 0.5 0.5");
        Assert.Equal(new Vector3(0.8f, 0.8f, 0.8f), Bed.boxSize);
        Assert.Equal(new Vector3(0.1f, 0.1f, 0.1f), Bed.boxPadding);
    }

    [Fact]
    public void UniformScale_OffKeepsTheValuesAsSet()
    {
        Start(0);
        Do("set Truck uniformScale false", "set Truck boxSize 0.8 0.5 0.5", "set Truck boxPadding 0.1 0.3 0.2");
        Assert.Equal(new Vector3(0.8f, 0.5f, 0.5f), Bed.boxSize);
        Assert.Equal(new Vector3(0.1f, 0.3f, 0.2f), Bed.boxPadding);
    }

    [Fact]
    public void E4_TheGizmosDrawTheBedsLayoutInBedSpace()
    {
        Start(0);
        Do("wait 0.5", "gizmos Truck");
        Vector3 bed = Find("BedPoint").transform.position;
        // The default layout gives 27 cubes; the next test gets 2 × 4 × 2 = 16 from two columns,
        // four rows and two layers.
        Assert.Equal(27, Host.WireCubes.Count);
        // The first cube is centred on the bed point itself.
        Assert.Equal(bed.ToString(), Host.WireCubes[0].Center.ToString());
        Assert.All(Host.WireCubes, c => Assert.Equal(new Color(0f, 1f, 0f, 0.5f), c.Color));
        Do("set Truck boxSize 0.8 0.5 0.5", "gizmos Truck");
        Assert.All(Host.WireCubes, c => Assert.Equal(Vector3.one * 0.8f, c.Size));
        // With size 0.8 the cubes step 0.85, which is 0.05 more than the size. Cube 13 is one step
        // along +x, one up and one back along −z from the bed point.
        Assert.Equal((bed + new Vector3(0.85f, 0.85f, -0.85f)).ToString(), Host.WireCubes[13].Center.ToString());
    }

    [Fact]
    public void GizmoLayout_ColumnsAlongXRowsBackLayersUpAsAddBoxStacks()
    {
        Start(0);
        Find("ObstacleSpawner").SetActive(false);
        Do("set Truck columns 2", "set Truck rows 4", "set Truck gizmoPreviewLayers 2", "gizmos Truck");
        Vector3 bed = Find("BedPoint").transform.position;
        Assert.Equal(16, Host.WireCubes.Count);
        // Columns run along +x, rows back along −z and layers up along +y, each 1.05 apart.
        Assert.Equal(new[] { 0f, 1.05f }, Host.WireCubes.Select(c => MathF.Round(c.Center.x - bed.x, 2)).Distinct());
        Assert.Equal(new[] { 0f, -1.05f, -2.1f, -3.15f }, Host.WireCubes.Select(c => MathF.Round(c.Center.z - bed.z, 2)).Distinct());
        Assert.Equal(new[] { 0f, 1.05f }, Host.WireCubes.Select(c => MathF.Round(c.Center.y - bed.y, 2)).Distinct());
        // Sixteen added-box events fill the 2 × 4 × 2 bed. Every stacked box must then sit exactly
        // where a gizmo cube is drawn.
        for (int i = 0; i < 16; i++) GameEvents.OnBoxAddedToTruck();
        Assert.Equal(Host.WireCubes.Select(c => c.Center.ToString()).OrderBy(s => s),
            Find("BedPoint").transform.Cast<Transform>().Select(t => t.position.ToString()).OrderBy(s => s));
    }
}
