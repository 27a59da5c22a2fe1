/*
 * Tests the hair and tattoo pickers of the built scene, and the two carousel classes on a bare
 * row. Row builds a disabled canvas with a raycaster and a row of three items, adds each item
 * through the given accessor, and then enables the canvas and runs a frame. At builds a pointer
 * event offset along x from the row's position, with the row as the pressed object. The carousel
 * tests call the pointer and drag handlers directly and record the indices sent by
 * onIndexConfirmed and onIndexChanged.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class PickerTests : SceneTest
{
    static Sprite[] Icons(ScrollSelector scroll)
    {
        // Reads each item's sprite from its child Image named AvatarIcon, including inactive
        // children.
        return scroll.Items.Select(i => i.GetComponentsInChildren<Image>(true).First(im => im.name == "AvatarIcon").sprite).ToArray();
    }

    /// <summary>Three items 100 wide, centered at 50, 158 and 266 in the row.</summary>
    static T Row<T>(System.Func<T, List<ScrollSelectorItem>> items) where T : Selectable
    {
        var canvas = Scene.Ui("Canvas", null, 640, 360);
        canvas.SetActive(false);
        canvas.AddComponent<GraphicRaycaster>();
        var scroll = Scene.Ui("Row", canvas.transform, 400, 120, 320, 200).AddComponent<T>();
        for (int i = 0; i < 3; i++)
        {
            var item = Scene.Item("ItemSample" + i, scroll.transform);
            item.gameObject.SetActive(true);
            // The accessor lets one builder fill the list of either ScrollSelector or
            // OtherScrollSelector.
            items(scroll).Add(item);
        }
        canvas.SetActive(true);
        Host.Frame();
        return scroll;
    }

    static PointerEventData At(Component scroll, float localX)
    {
        var data = new PointerEventData(null) { position = scroll.transform.position + new Vector3(localX, 0, 0) };
        data.pointerPressRaycast = new RaycastResult { gameObject = scroll.gameObject };
        return data;
    }

    [Fact]
    public void PartPickerShowsTheGendersPartsOrSetsStoresTheTappedOneAndRemovesItsItemsOnDisable()
    {
        var scene = Build();
        // Starts a new character and lets a frame pass before the hair scroll is read, which must
        // list the male hair icons.
        scene.Loader.newClick();
        Host.Frame();
        Assert.Equal(scene.MaleParts.Parts[1].PartList.Select(p => p.Icon), Icons(scene.HairScroll));
        Scene.Tap(scene.HairScroll, scene.HairScroll.Items[1]);
        Assert.Equal(1, scene.Collector.GetParam("/Hair/HairIndex"));

        // Disabling the screen must leave a single child under the scroll.
        scene.EditScreen.SetActive(false);
        Assert.Equal(1, scene.HairScroll.transform.childCount);
        // The picker is turned into the wholebody set picker on /ArmorSetIndex. Enabling the
        // screen again lists the set icons and selects the stored index 1.
        scene.Collector.SetParam("/ArmorSetIndex", 1);
        scene.HairPicker.AvatarType = "wholebody";
        scene.HairPicker.ParamPath = "/ArmorSetIndex";
        scene.EditScreen.SetActive(true);
        Assert.Equal(scene.MaleParts.Sets[0].SetList.Select(s => s.Icon), Icons(scene.HairScroll));
        Assert.Equal(1, scene.HairScroll.SelectedIndex);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TattooPickerShowsTheGendersTattoosStoresTheTappedOneAndRebuildsOnEnable()
    {
        var scene = Build();
        scene.Loader.newClick();
        Host.Frame();
        Assert.Equal(scene.MaleTattoos.Tattoos.Select(t => t.Icon), Icons(scene.TattooScroll));
        Scene.Tap(scene.TattooScroll, scene.TattooScroll.Items[1]);
        Assert.Equal(1, scene.Collector.GetParam("/Face/TattooIndex"));

        scene.EditScreen.SetActive(false);
        // Disabling and enabling the screen again must rebuild two tattoo items and keep index 1
        // selected.
        scene.EditScreen.SetActive(true);
        Assert.Equal(2, scene.TattooScroll.Items.Count);
        Assert.Equal(1, scene.TattooScroll.SelectedIndex);
        Assert.Empty(Errors);
    }

    [Fact]
    public void CarouselSelectsByTapAndDragEasesToTheSelectionAndScalesAndFadesTheOthers()
    {
        var scroll = Row<ScrollSelector>(s => s.Items);
        var items = scroll.Items;
        var confirmed = new List<int>();
        var changed = new List<int>();
        scroll.onIndexConfirmed.AddListener(confirmed.Add);
        scroll.onIndexChanged.AddListener(changed.Add);
        scroll.EnableSizeFalloff = true;
        // Size falls linearly from 1 to 0.5 and alpha from 1 to 0 along each curve.
        scroll.SizeFalloffCurve = AnimationCurve.Linear(0, 1, 1, 0.5f);
        scroll.EnableColorGradient = true;
        scroll.ColorGradient.SetKeys(new[] { new GradientColorKey(Color.white, 0) }, new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(0, 1) });

        Scene.Tap(scroll, items[2]);
        // The Selected marker moves as soon as the item is tapped.
        Assert.True(items[2].Selected.activeSelf && !items[0].Selected.activeSelf);
        Host.Frame();
        // After one frame the tapped item sits between 1 and 215, so it eases in rather than
        // jumping.
        Assert.InRange(items[2].transform.localPosition.x, 1, 215);
        Host.Frames(60);
        // After it settles, the neighbour sits 108 away, at scale 0.73 and alpha 0.46. Both curves
        // agree on a position of 0.54.
        Assert.Equal(-108, items[1].transform.localPosition.x);
        Assert.Equal(0.73f, items[1].transform.localScale.x, 3);
        Assert.Equal(0.46f, items[1].GetComponent<CanvasGroup>().alpha, 3);

        scroll.OnBeginDrag(At(scroll, 0));
        scroll.OnDrag(At(scroll, 108));
        scroll.OnEndDrag(At(scroll, 108));
        // The 108 drag selects 1. onIndexChanged records only that 1, and SelectIndex(3) on a
        // three-item row adds nothing to either list.
        scroll.SelectIndex(3, true);
        Assert.Equal(new[] { 1 }, changed);
        Assert.Equal(new[] { 2, 1 }, confirmed);
    }

    [Fact]
    public void TapHitsOnlyStrictlyInsideTheItemPressedAndDragIsResistedByTheCubedRatio()
    {
        var scroll = Row<ScrollSelector>(s => s.Items);
        var confirmed = new List<int>();
        scroll.onIndexConfirmed.AddListener(confirmed.Add);
        // Pressing at 100 and releasing at 216 lands on two different items and does nothing. Item
        // 1 spans 58 to 158, so 58 on its edge misses and 59 confirms 1.
        scroll.OnPointerDown(At(scroll, 100));
        scroll.OnPointerUp(At(scroll, 216));
        scroll.OnPointerDown(At(scroll, 58));
        scroll.OnPointerUp(At(scroll, 58));
        Assert.Empty(confirmed);
        scroll.OnPointerDown(At(scroll, 59));
        scroll.OnPointerUp(At(scroll, 59));
        Host.Frames(60);

        scroll.OnBeginDrag(At(scroll, 0));
        // A drag of 27, a quarter of the 108 spacing, must move the selected item only 6.75.
        scroll.OnDrag(At(scroll, 27));
        Host.Frame();
        Assert.Equal(6.75f, scroll.Items[1].transform.localPosition.x, 3);
        // Ending the drag there stays on item 1 and confirms it a second time.
        scroll.OnEndDrag(At(scroll, 27));
        Assert.Equal(new[] { 1, 1 }, confirmed);
    }

    [Fact]
    public void TestUpdateLaysOutTheSettledRowEveryFrame()
    {
        var scroll = Row<ScrollSelector>(s => s.Items);
        scroll.gameObject.AddComponent<TestUpdate>();
        var item = scroll.Items[1].transform;
        item.localPosition = new Vector3(5, 9, 0);
        // TestUpdate must pull the displaced item back to 108, 0, 0 within one frame.
        Host.Frame();
        Assert.Equal(new Vector3(108, 0, 0), item.localPosition);
    }

    [Fact]
    public void OtherCarouselSelectsByTapAndByDrag()
    {
        var scroll = Row<OtherScrollSelector>(s => s.Items);
        var confirmed = new List<int>();
        scroll.onIndexConfirmed.AddListener(confirmed.Add);
        Scene.Tap(scroll, scroll.Items[2]);
        scroll.OnBeginDrag(At(scroll, 0));
        // Here a drag of -108, the opposite sign to ScrollSelector's 108, moves the selection from
        // 2 to 1.
        scroll.OnDrag(At(scroll, -108));
        scroll.OnEndDrag(At(scroll, -108));
        Assert.Equal(new[] { 2, 1 }, confirmed);
    }
}
