/*
 * Drives the edit-screen widgets against the scene from Build and checks what they write into the
 * parameter collector and onto the avatars. The three tests cover the gender toggles, the
 * underwear style carousel with its CurrentShow and UpdateUnderwear companions, and the face
 * weight slider. Each test wires components by hand on inactive objects, activates them, and then
 * runs Host.Frame so per-frame updates happen before the asserts. The static counters
 * CurrentWhole.currentWhole, ColorListControl.update and UpdateTarget.update_gender are shared
 * between components, so a test sets them just before the step it measures.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EditWidgetTests : SceneTest
{
    /// <summary>
    /// Keeps the underwear screen inactive until the test activates it, so no start-up callback of
    /// SwitchShow runs before the carousel, template item, collector and colour picker are
    /// attached.
    /// </summary>
    static SwitchShow Styles(Scene scene)
    {
        var screen = Scene.Ui("Screen_Underwear", scene.Canvas, 640, 360);
        screen.SetActive(false);
        var styles = screen.AddComponent<SwitchShow>();
        ScrollSelectorItem template;
        styles.Scroll = Scene.Carousel("StyleScroll", screen.transform, 320, 200, out template);
        styles.ItemTemplate = template;
        styles.ParamCollector = scene.Collector;
        styles.ColorPicker = Scene.Ui("ColorPicker", screen.transform, 100, 100);
        // The same carousel is referenced twice, once as the component and once as its GameObject.
        styles.ScrollSelector = styles.Scroll.gameObject;
        return styles;
    }

    [Fact]
    public void GenderTogglesShowAndSetTheGenderAndCurrentWholeRefreshesThemOnceWhenTheBodyChanges()
    {
        var scene = Build();
        scene.Collector.SetParam("/Gender", AvatarGender.Male);
        scene.Collector.SetParam("/Hair/HairIndex", 1);
        var panel = Scene.Ui("GenderPanel", scene.Canvas, 200, 40);
        // The panel starts inactive so the handler's fields and listeners are in place before it
        // is first enabled.
        panel.SetActive(false);
        var handler = panel.AddComponent<GenderParamHandler>();
        handler.ParamCollector = scene.Collector;
        var male = handler.ToggleMale = Scene.Widget<Toggle>("Male", panel.transform);
        var female = handler.ToggleFemale = Scene.Widget<Toggle>("Female", panel.transform);
        male.group = female.group = panel.AddComponent<ToggleGroup>();
        male.onValueChanged.AddListener(handler.SetGenderMale);
        female.onValueChanged.AddListener(handler.SetGenderFemale);
        // CurrentWhole is given the male avatar and the gender panel as its whole list.
        Scene.Make("Whole", null).AddComponent<CurrentWhole>().whole = new[] { scene.Male.gameObject, panel };
        // On activation the handler reads Male from /Gender into the toggles, and the hair index
        // is expected to still be 1 afterwards.
        panel.SetActive(true);
        Assert.True(male.isOn && !female.isOn);
        Assert.Equal(1, scene.Collector.GetParam("/Hair/HairIndex"));
        // The counter is set to 1 here and is expected back at 0 after one frame.
        CurrentWhole.currentWhole = 1;
        Host.Frame();
        Assert.Equal(0, CurrentWhole.currentWhole);

        // A SetParam to Female flips the toggles on the next frame. Writing Male straight into
        // Params, which skips SetParam, leaves the toggles on Female.
        scene.Collector.SetParam("/Gender", AvatarGender.Female);
        Host.Frame();
        Assert.True(female.isOn && !male.isOn);
        scene.Collector.Params["/Gender"] = AvatarGender.Male;
        Host.Frame();
        Assert.True(female.isOn);

        // With both counters zeroed, switching the male toggle on must write Male to /Gender and
        // raise each counter exactly once, while currentWhole stays 0.
        ColorListControl.update = 0;
        UpdateTarget.update_gender = 0;
        male.isOn = true;
        Assert.Equal(AvatarGender.Male, scene.Collector.GetParam("/Gender"));
        Assert.Equal(new[] { 0, 1, 1 }, new[] { CurrentWhole.currentWhole, ColorListControl.update, UpdateTarget.update_gender });
        Assert.Empty(Errors);
    }

    [Fact]
    public void UnderwearStylesSwapMalePartsPutOnEveryPartOfAPart3LongerThanPart1AndThePickerFollows()
    {
        var scene = Build();
        // update_gender is cleared before the screen exists, so only this test's later setting of
        // 1 counts.
        UpdateTarget.update_gender = 0;
        scene.Collector.SetParam("/Gender", AvatarGender.Male);
        // The stored index of 1 is expected to read 0 after the screen is enabled and a frame has
        // run.
        scene.Collector.SetParam("/Underwear/UnderwearIndex", 1);
        var styles = Styles(scene);
        var show = styles.gameObject.AddComponent<CurrentShow>();
        show.ss = styles.Scroll;
        // whole and target2 share one array holding both avatars.
        show.whole = show.target2 = new[] { scene.Male.gameObject, scene.Female.gameObject };
        show.assembler = new[] { scene.Male, scene.Female };
        // part1 and part4 each hold one inner part. part3 holds the same inner part as part1 plus
        // a socks part, so tapping style 1 must put on both.
        var inner = scene.MaleParts.Parts[2].PartList;
        show.part1 = new[] { inner[1] };
        show.part3 = new[] { inner[1], scene.Part(AvatarGender.Male, "socks", scene.Prefab("m_socks", new[] { "DALRAZO/MHFSkin_G" })) };
        show.part4 = new[] { inner[0] };
        var sample = Scene.Item("HairStyleSample0", styles.transform);
        var other = Scene.Item("HairStyleSample1", styles.transform);
        // Both sample items get an UpdateUnderwear that follows the carousel and the avatars
        // before they are shown.
        foreach (var item in new[] { sample, other })
        {
            var follow = item.gameObject.AddComponent<UpdateUnderwear>();
            follow.ss = styles.Scroll;
            follow.target = show.whole;
            item.gameObject.SetActive(true);
        }
        styles.gameObject.SetActive(true);
        Host.Frame();
        Assert.Equal(0, scene.Collector.GetParam("/Underwear/UnderwearIndex"));

        var worn = scene.Male.avatarInfo;
        // Tapping item 1 and running two frames must put m_inner1 on the inner slot and add socks.
        // Tapping item 0 then puts m_inner0 back.
        Scene.Tap(styles.Scroll, styles.Scroll.Items[1]);
        Host.Frames(2);
        Assert.Equal("m_inner1", worn.GetPartIfExisting("inner").asset.name);
        Assert.NotNull(worn.GetPartIfExisting("socks"));
        Scene.Tap(styles.Scroll, styles.Scroll.Items[0]);
        Host.Frame();
        Assert.Equal("m_inner0", worn.GetPartIfExisting("inner").asset.name);

        // A child with this name on the male avatar, together with the counter values and the
        // hidden picker, is the state the next frame reacts to. It must select index 1, flip both
        // items' Selected and Unselected objects, and show the colour picker again.
        Scene.Make("ma035_pl_m_wst", scene.Male.transform);
        CurrentWhole.currentWhole = 0;
        UpdateTarget.update_gender = 1;
        styles.ColorPicker.SetActive(false);
        Host.Frame();
        Assert.Equal(1, styles.Scroll.SelectedIndex);
        Assert.True(sample.Unselected.activeSelf && !sample.Selected.activeSelf);
        Assert.True(other.Selected.activeSelf && !other.Unselected.activeSelf);
        Assert.True(styles.ColorPicker.activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void FaceWeightSliderShowsTheToggledWeightAndWritesItWithChinHalved()
    {
        var scene = Build();
        scene.Collector.SetParam("/Face/Brow/mei_nei_shangxia", 0.4f);
        scene.Collector.SetParam("/Face/Other/ChinPos", 0.1f);
        var panel = Scene.Ui("FacePanel", scene.Canvas, 400, 200);
        var switcher = panel.AddComponent<FaceWeightSwitcher>();
        var slider = switcher.WeightSlider = Scene.Widget<Slider>("Weight", panel.transform);
        // The paths have no /Face prefix. The third one names a colour rather than a weight, and
        // selecting its toggle must hide the slider.
        switcher.WeightPaths = new[] { "/Brow/mei_nei_shangxia", "/Other/ChinPos", "/Eye/EyeColor" };
        // There is one toggle per path, in the same order, all in one ToggleGroup so that turning
        // one on turns the others off.
        var toggles = switcher.WeightToggles = switcher.WeightPaths.Select(p => Scene.Widget<Toggle>(p, panel.transform)).ToArray();
        var group = panel.AddComponent<ToggleGroup>();
        foreach (var toggle in toggles) toggle.group = group;
        Host.Frame();

        toggles[0].isOn = true;
        // The slider shows 0.4, read from /Face/Brow/mei_nei_shangxia, so the switcher adds /Face
        // in front of the path when it reads the collector.
        Assert.Equal(0.4f, slider.value);
        Assert.True(slider.gameObject.activeSelf);
        // Moving the slider writes straight to the customizer weight under the unprefixed path.
        slider.value = 0.6f;
        Assert.Equal(0.6f, scene.Collector.Customizer.GetWeight("/Brow/mei_nei_shangxia"));
        toggles[1].isOn = true;
        // For the chin, a slider value of 0.8 is stored as 0.4 under /Face/Other/ChinPos.
        slider.value = 0.8f;
        Assert.Equal(0.4f, scene.Collector.GetParam("/Face/Other/ChinPos"));
        toggles[2].isOn = true;
        Assert.False(slider.gameObject.activeSelf);
        // Returning to the chin toggle shows 0.8 again, not the 0.4 stored in the collector.
        toggles[1].isOn = true;
        Assert.Equal(0.8f, slider.value);
        Assert.Empty(Errors);
    }
}
