// The room scene's jobs, D1 to D9, and the rules they rest on.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Xunit;
using static Scene;

public class RoomTests
{
    private static FurnitureController Builder => Get<FurnitureController>("FurnitureController");
    /// <summary>
    /// Returns the single active clone of a piece. Single fails the test if none or several are
    /// active.
    /// </summary>
    private static Transform Piece(string name) => Active(name + "(Clone)").Single().transform;

    private static void StartRoom()
    {
        Start(1);
        // Scene 1 is the room. The half-second wait runs its first frames before any input.
        Do("wait 0.5");
    }

    /// <summary>The screen pixel of a world point, as "x y".</summary>
    private static string At(Vector3 world)
    {
        // The invariant culture makes the command text always use a dot as the decimal separator.
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        return FormattableString.Invariant($"{p.x} {p.y}");
    }

    /// <summary>
    /// Item indexes count from 1 in shop order. The press and release at the point's pixel place
    /// the chosen piece there.
    /// </summary>
    private static void Place(int item, Vector3 point) =>
        Do("click ShopButton", $"click ItemButton(Clone) {item}", "press " + At(point), "release");

    /// <summary>Zooms in, inside the room, and hangs the lamp on the east wall.</summary>
    private static void HangLamp()
    {
        // The lamp is shop button 2, hung at height 1.5 on the wall at x 4.9.
        StartRoom();
        Do("scroll 1", "wait 1");
        Place(2, new Vector3(4.9f, 1.5f, -1f));
    }

    /// <summary>
    /// The move runs in 30 steps.
    /// </summary>
    private static void Drag(Vector3 from, Vector3 to) => Do("press " + At(from), "move " + At(to) + " 30", "release");

    /// <summary>
    /// Reads one material slot's property block. For _AtlasRect only the vector's z is returned;
    /// for any other name, the float.
    /// </summary>
    internal static float Slot(Transform piece, int slot, string property)
    {
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        piece.GetComponent<Renderer>().GetPropertyBlock(block, slot);
        return property == "_AtlasRect" ? block.GetVector(Shader.PropertyToID(property)).z : block.GetFloat(Shader.PropertyToID(property));
    }

    /// <summary>
    /// Returns the colour of the piece's second renderer, the highlight: green with alpha 0.4 while
    /// the place is free, red with alpha 0.4 while it is blocked.
    /// </summary>
    private static Color Highlight(Transform piece) => piece.gameObject.GetComponentsInChildren<Renderer>()[1].sharedMaterials[0].color;

    [Fact]
    public void D1_TheShopHasAButtonPerItemAndAChoiceArmsTheBuilder()
    {
        StartRoom();
        Image[] buttons = Find("Content").transform.Cast<Transform>().Select(t => t.GetComponent<Image>()).ToArray();
        // There is one button per catalogue item, Sofa then Lamp.
        Assert.Equal(new[] { "SofaIcon", "LampIcon" }, buttons.Select(b => b.sprite.name));
        Do("click ShopButton");
        Assert.True(Find("ShopPanel").activeSelf);
        // Choosing button 2 closes the shop and arms the builder with the lamp.
        Do("click ItemButton(Clone) 2");
        Assert.False(Find("ShopPanel").activeSelf);
        Assert.Equal("Lamp", Builder.currentItemData.itemName);
    }

    [Fact]
    public void D2_AFloorItemRestsOnTheFloorWithFirstStylesAndItsPanels()
    {
        StartRoom();
        Place(1, new Vector3(1f, 0f, -1f));
        Transform sofa = Piece("Sofa");
        // Placed on the floor at (1, 0, −1), the sofa is raised to y 0.5.
        Assert.Equal(new Vector3(1f, 0.5f, -1f).ToString(), sofa.position.ToString());
        // Both slots get their first style: smoothness 0.3 and 0.2.
        Assert.Equal(0.3f, Slot(sofa, 0, "_Smoothness"));
        Assert.Equal(0.2f, Slot(sofa, 1, "_Smoothness"));
        Assert.True(Find("PalettePanel").activeSelf);
        // There are two tabs for the two slots and two swatches for the open one.
        Assert.Equal(2, Active("Tab(Clone)").Length);
        Assert.Equal(2, Active("Swatch(Clone)").Length);
        // The edit panel sits 15 % of the 1920-pixel height above the sofa's screen point, which
        // is 288 pixels.
        Vector2 over = Camera.main.WorldToScreenPoint(sofa.position) + new Vector3(0f, 1920f * 0.15f, 0f);
        Assert.Equal(over.ToString(), ((Vector2)Find("EditPanel").transform.position).ToString());
        Assert.True(Find("EditPanel").activeSelf);
    }

    [Fact]
    public void D2_AWallItemHangsOnTheWallFacingIntoTheRoom()
    {
        HangLamp();
        Transform lamp = Piece("Lamp");
        Assert.Equal(new Vector3(4.9f, 1.5f, -1f).ToString(), lamp.position.ToString());
        // On the east wall the lamp keeps the hit point and faces −x, into the room.
        Assert.Equal(new Vector3(-1f, 0f, 0f).ToString(), lamp.forward.ToString());
    }

    [Fact]
    public void D3_ADoubleClickOnAPlacedPieceSelectsItAgain()
    {
        StartRoom();
        Place(1, Vector3.zero);
        Do("click Confirm", "wait 0.5");
        Assert.False(Find("EditPanel").activeSelf);
        string sofa = At(Piece("Sofa").position);
        // Two clicks 0.4 s apart do not select the piece again. The same two clicks without the
        // wait do, and the piece lights green.
        Do("press " + sofa, "release", "wait 0.4", "press " + sofa, "release");
        Assert.False(Find("EditPanel").activeSelf);
        Do("press " + sofa, "release");
        Assert.True(Find("EditPanel").activeSelf);
        Assert.Equal(new Color(0f, 1f, 0f, 0.4f), Highlight(Piece("Sofa")));
    }

    [Fact]
    public void D4_AMoveDragSlidesAlongWallsWithTheCameraLocked()
    {
        StartRoom();
        Place(1, Vector3.zero);
        CameraController camera = Camera.main.GetComponent<CameraController>();
        // Camera control is off while a piece is dragged and back on after release.
        Do("press " + At(Vector3.zero), "move " + At(new Vector3(1f, 0f, 0f)) + " 5");
        Assert.False(camera.enabled);
        Do("move " + At(new Vector3(4.8f, 0f, 2f)) + " 30", "release");
        Assert.True(camera.enabled);
        Vector3 stopped = Piece("Sofa").position;
        // Dragged towards x 4.8, the sofa stops near x 3.9, short of the wall. Its z still follows
        // to about 2, and its height stays 0.5.
        Assert.InRange(stopped.x, 3.85f, 3.95f);
        Assert.InRange(stopped.z, 1.5f, 2.5f);
        Assert.Equal(0.5f, stopped.y);
    }

    [Fact]
    public void D4_AWallPieceMovesOverTheWall()
    {
        HangLamp();
        Drag(new Vector3(4.9f, 1.5f, -1f), new Vector3(4.9f, 2f, -3f));
        // A wall piece follows the drag over the wall plane and keeps x 4.9.
        Assert.Equal(new Vector3(4.9f, 2f, -3f).ToString(), Piece("Lamp").position.ToString());
    }

    [Fact]
    public void D5_RotateTurnsWithADragAndRotate90SnapsToAQuarter()
    {
        StartRoom();
        Place(1, Vector3.zero);
        // In rotate mode, a drag of 37 pixels to the left turns the piece 37 degrees, one per
        // pixel.
        Do("click Rotate", "press 500 900", "move 463 900", "release");
        Assert.Equal(37f, Piece("Sofa").eulerAngles.y, 2);
        // Rotate90 snaps 37 up to 90, then steps a quarter turn to 180.
        Do("click Rotate90");
        Assert.Equal(90f, Piece("Sofa").eulerAngles.y, 2);
        Do("click Rotate90");
        Assert.Equal(180f, Piece("Sofa").eulerAngles.y, 2);
    }

    [Fact]
    public void D6_ConfirmCommitsOnlyAClearPieceAndCancelRemovesIt()
    {
        StartRoom();
        Place(1, new Vector3(-2f, 0f, 0f));
        Do("click Confirm");
        Place(1, new Vector3(2f, 0f, 0f));
        Transform second = Active("Sofa(Clone)")[1].transform;
        // The second sofa, dragged onto the first one at x −2, turns red, and Confirm leaves it in
        // edit. Moved clear to (1, 0, 2), it turns green.
        Drag(new Vector3(2f, 0f, 0f), new Vector3(-1f, 0f, 0f));
        Assert.Equal(new Color(1f, 0f, 0f, 0.4f), Highlight(second));
        Do("click Confirm");
        Assert.True(Find("EditPanel").activeSelf);
        Drag(new Vector3(-1f, 0f, 0f), new Vector3(1f, 0f, 2f));
        Assert.Equal(new Color(0f, 1f, 0f, 0.4f), Highlight(second));
        // Cancel removes the piece being edited and leaves the confirmed one.
        Do("click Cancel");
        Assert.Single(Active("Sofa(Clone)"));
        Assert.False(Find("EditPanel").activeSelf);
    }

    [Fact]
    public void ValidityCount_StaysRedUntilEveryOverlapEnds()
    {
        StartRoom();
        Place(1, new Vector3(-1.5f, 0f, 2f));
        Do("click Confirm");
        Place(1, new Vector3(-1.5f, 0f, 0f));
        Do("click Confirm");
        Place(1, new Vector3(2f, 0f, 1f));
        Transform third = Active("Sofa(Clone)")[2].transform;
        // The third sofa is dropped between the confirmed ones at z 2 and z 0 and touches both. At
        // z 2.5 it still touches the first, so it stays red until it is clear of both.
        Drag(new Vector3(2f, 0f, 1f), new Vector3(-1.5f, 0f, 1f));
        Do("click Rotate", "click Rotate90", "wait 0.1");
        Assert.Equal(new Color(1f, 0f, 0f, 0.4f), Highlight(third));
        Do("click Move");
        Drag(new Vector3(-1.5f, 0f, 1f), new Vector3(-1.5f, 0f, 2.5f));
        Assert.Equal(new Color(1f, 0f, 0f, 0.4f), Highlight(third));
        Drag(new Vector3(-1.5f, 0f, 2.5f), new Vector3(2f, 0f, 2f));
        Assert.Equal(new Color(0f, 1f, 0f, 0.4f), Highlight(third));
        Do("click Confirm");
        Assert.False(Find("EditPanel").activeSelf);
    }

    [Fact]
    public void D7_PaletteTabsAndSwatchesWriteThatSlotsStyle()
    {
        StartRoom();
        Place(1, Vector3.zero);
        Transform sofa = Piece("Sofa");
        // The second tab is pressed through its button's handler. Its slot has two colours.
        Active("Tab(Clone)")[1].GetComponent<Button>().onClick.Invoke();
        Assert.Equal(2, Find("ColorsContainer").transform.Cast<Transform>().Count());
        Do("click Tab(Clone) 2");
        Assert.Equal(new[] { "Grey", "Red" }, Active("Swatch(Clone)").Select(s => s.GetComponent<Image>().sprite.name));
        // Swatch 2 of tab 2 sets slot 1's atlas rect z to 0.5 and leaves slot 0's at 0.
        Do("click Swatch(Clone) 2");
        Assert.Equal(0.5f, Slot(sofa, 1, "_AtlasRect"));
        Assert.Equal(0f, Slot(sofa, 0, "_AtlasRect"));
        // Swatch 2 of tab 1 gives slot 0 metallic 1 and smoothness 0.8, the style EditorTests
        // applies by hand.
        Do("click Tab(Clone) 1", "click Swatch(Clone) 2");
        Assert.Equal(1f, Slot(sofa, 0, "_Metallic"));
        Assert.Equal(0.8f, Slot(sofa, 0, "_Smoothness"));
        Do("click Confirm");
        Assert.False(Find("PalettePanel").activeSelf);
    }

    [Fact]
    public void Tabs_ShowOnlyWithMoreThanOneSlot()
    {
        HangLamp();
        // The lamp has one slot, so the tab row stays hidden while the palette shows.
        Assert.False(Find("TabsPanel").activeSelf);
        Assert.True(Find("PalettePanel").activeSelf);
        Do("click Swatch(Clone) 1");
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        Piece("Lamp").GetComponent<Renderer>().GetPropertyBlock(block, 0);
        // The first swatch turns the emission white and the second turns it black.
        Assert.Equal(Color.white, block.GetColor(Shader.PropertyToID("_EmissionColor")));
        Do("click Swatch(Clone) 2");
        Piece("Lamp").GetComponent<Renderer>().GetPropertyBlock(block, 0);
        Assert.Equal(Color.black, block.GetColor(Shader.PropertyToID("_EmissionColor")));
    }

    [Fact]
    public void D8_TheCameraOrbitsRaisesZoomsAndPansWithEasing()
    {
        StartRoom();
        Transform camera = Camera.main.transform;
        Do("press 540 900", "move 740 900", "release");
        // A 200-pixel drag to the right orbits the camera. With easing it is only part way round
        // just after release, and it reaches 215 degrees within a second.
        Assert.InRange(camera.eulerAngles.y, 180.5f, 214f);
        Do("wait 1");
        Assert.Equal(215f, camera.eulerAngles.y, 1);
        // A vertical touch drag raises the camera to height 5, and a pinch sets its distance to 5.
        Do("touch 0 -100", "wait 1");
        Assert.Equal(5f, camera.position.y, 2);
        Do("touch2 100 0 0", "wait 1");
        Assert.Equal(5f, new Vector2(camera.position.x, camera.position.z).magnitude, 2);
        // A right-button drag pans, and a pinch after it moves the camera again.
        Do("rpress 540 900", "rmove 440 900", "rrelease", "wait 1");
        Vector3 panned = camera.position;
        Do("touch2 0 100 0", "wait 1");
        Assert.NotEqual(panned.ToString(), camera.position.ToString());
    }

    [Fact]
    public void Zoom_IsClampedAndZoomingOutDropsThePan()
    {
        StartRoom();
        Transform camera = Camera.main.transform;
        float Distance() => new Vector2(camera.position.x, camera.position.z).magnitude;
        Do("scroll 100", "wait 1");
        // Zooming in hard stops at distance 3.
        Assert.Equal(3f, Distance(), 2);
        Do("rpress 540 900", "rmove 740 900", "rrelease", "wait 1");
        // A pan moves the camera off that distance.
        Assert.NotEqual(3f, Distance(), 1);
        Do("scroll -100", "wait 2");
        // Zooming right out reaches 30 and drops the pan. At full zoom out, a pan moves nothing.
        Assert.Equal(30f, Distance(), 2);
        Do("rpress 540 900", "rmove 740 900", "rrelease", "wait 1");
        Assert.Equal(30f, Distance(), 2);
    }

    [Fact]
    public void D9_WallsOnTheCameraSideHideWithTheirSharedPillar()
    {
        StartRoom();
        bool Shown(string name) => Get<Renderer>(name).enabled;
        // At the start the north and west walls hide, and so does the pillar they share. The other
        // walls and pillars show.
        Assert.False(Shown("WallNorth"));
        Assert.False(Shown("WallWest"));
        Assert.True(Shown("WallEast") && Shown("WallSouth"));
        Assert.False(Shown("PillarNW"));
        Assert.True(Shown("PillarNE") && Shown("PillarSW") && Shown("PillarSE"));
        Do("gizmos");
        // The gizmo lines come in this order, each red or green, with their end z.
        Assert.Equal(new[] { "red 5", "green -5", "green 0", "red 0" },
            EngineStandIn.Host.Lines.Select(l => (l.Color.r == 1f ? "red " : "green ") + l.End.z));
        // After a small orbit the north wall stays hidden while west and east show. Pillars NW and
        // NE show again, since each still has a visible wall.
        Do("press 540 900", "move 652.5 900", "release", "wait 1");
        Assert.False(Shown("WallNorth"));
        Assert.True(Shown("WallWest") && Shown("WallEast"));
        Assert.True(Shown("PillarNW") && Shown("PillarNE"));
    }

    [Fact]
    public void Ceiling_CastsOnlyShadowsWhileTheCameraIsAboveIt()
    {
        StartRoom();
        Renderer ceiling = Get<Renderer>("Ceiling");
        // While the camera is low, the ceiling shows and casts shadows.
        Assert.Equal(ShadowCastingMode.On, ceiling.shadowCastingMode);
        Do("touch 0 -50", "wait 1");
        // Raised above it by a touch drag, the camera sees a ceiling that only casts shadows.
        // Lowered again, the ceiling shows.
        Assert.Equal(ShadowCastingMode.ShadowsOnly, ceiling.shadowCastingMode);
        Do("touch 0 50", "wait 1");
        Assert.Equal(ShadowCastingMode.On, ceiling.shadowCastingMode);
    }
}
