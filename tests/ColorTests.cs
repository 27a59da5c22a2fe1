/*
 * Tests the colour widgets and the components that tie widgets to parameters. These are swatch
 * lists filled from colour tables, the HSV picker and its conversions, a palette texture sampled
 * by touch, and getter and setter components linked to the collector. The helpers assemble the UI
 * by hand with Scene.Ui and Scene.Widget, setting only the fields each component reads. Lists,
 * pickers and getters start when their object becomes active and do their work in frames, so the
 * tests activate an object and then call Host.Frame before asserting. Static fields such as
 * currentWhole and ColorListControl.update are set or checked explicitly because they outlive a
 * test.
 */
using System.Collections.Generic;
using System.Linq;
using DALRAZO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ColorTests : SceneTest
{
    /// <summary>Under a parent, the list starts when the parent is activated.</summary>
    static ColorListControl Swatches(string screen, string picker, Transform parent = null)
    {
        // The control sits under the screen, picker, List and Swatches path; the screen and picker
        // names are what differ between the colour sets tested.
        var root = Scene.Ui(screen, parent, 1, 1);
        // The root stays inactive while it is built, so the control starts only after its template
        // and toggle group are in place.
        root.SetActive(false);
        var list = Scene.Ui("List", Scene.Ui(picker, root.transform, 1, 1).transform, 1, 1);
        var control = Scene.Ui("Swatches", list.transform, 1, 1).AddComponent<ColorListControl>();
        control.tg = control.gameObject.AddComponent<ToggleGroup>();
        var swatch = Scene.Ui("Swatch", control.transform, 40, 40);
        // The swatch is an inactive template that the control copies for each colour, with its
        // toggle in the control's group.
        swatch.SetActive(false);
        swatch.AddComponent<Toggle>().group = control.tg;
        control.ItemTemplate = swatch.AddComponent<ColorItem>();
        control.ItemTemplate.Unselected = Scene.Widget<Image>("Unselected", swatch.transform).gameObject;
        root.SetActive(true);
        // Without a parent the root is live at once, so one frame fills the list; under a parent
        // the caller activates it and steps the frame.
        if (parent == null) Host.Frame();
        return control;
    }

    static Color[] Tints(ColorListControl control)
    {
        // Each item's tint is read from its Unselected image.
        return control.GetComponentsInChildren<ColorItem>().Select(i => i.Unselected.GetComponent<Image>().color).ToArray();
    }

    static ColorPicker Picker(Transform parent)
    {
        var picker = Scene.Ui("Picker", parent, 200, 100).AddComponent<ColorPicker>();
        picker.ColorPreview = Scene.Widget<Image>("Preview", picker.transform);
        picker.HueSlider = Slider(picker, out picker.HueGradient);
        picker.SaturationSlider = Slider(picker, out picker.SaturationGradient);
        picker.ValueSlider = Slider(picker, out picker.ValueGradient);
        return picker;
    }

    static Slider Slider(Component picker, out Image gradient)
    {
        var slider = Scene.Widget<Slider>("Slider", picker.transform, 200, 20);
        // The handle and gradient are what the picker moves and recolours as values change.
        slider.handleRect = (RectTransform)Scene.Ui("Handle", slider.transform, 20, 20).transform;
        gradient = Scene.Widget<Image>("Gradient", slider.transform, 200, 20);
        return slider;
    }

    [Fact]
    public void EyeSwatchesRaiseTheColourOfTheToggleTurnedOn()
    {
        // currentWhole is static and selects the body type whose table is read, so it is fixed at
        // 0 for the expected colours.
        CurrentWhole.currentWhole = 0;
        var control = Swatches("Screen_Face", "eyeColorPicker");
        var raised = new List<Color>();
        control.onColorChanged.AddListener(raised.Add);
        Assert.Equal(new Color(0.48235294f, 0.44313726f, 0.3764706f), Tints(control)[0]);
        // Turning on the third toggle raises that swatch's colour through onColorChanged.
        control.GetComponentsInChildren<Toggle>()[2].isOn = true;
        Assert.Equal(new Color(0.48235294f, 0.8156863f, 0.11764706f), raised.Last());
        Assert.Empty(Errors);
    }

    /// <summary>Needs the flag cleared in LateUpdate (the first list to update kept the build from the others).</summary>
    [Fact]
    public void ListsStartedTogetherAreAllFilledAndHairSwatchesAreRebuiltForTheOtherBodyType()
    {
        CurrentWhole.currentWhole = 0;
        var screens = Scene.Ui("Screens", null, 1, 1);
        screens.SetActive(false);
        var hair = Swatches("Screen_HairStyle", "hairColorPicker", screens.transform);
        var underwear = Swatches("Screen_Underwear", "underwearColorPicker", screens.transform);
        // Both lists start in the same activation, so one list's build must not keep the other
        // from filling.
        screens.SetActive(true);
        Host.Frame();
        Assert.Equal(new Color(0.42352942f, 0.25490198f, 0.4392157f), Tints(hair)[0]);
        Assert.Equal(new Color(0.7254902f, 0.3019608f, 0.3529412f), Tints(underwear)[2]);
        // Switching to male makes the hair list rebuild from a different table with seven swatches
        // and a new first colour, while underwear keeps its ten.
        new GameObject("Gender").AddComponent<GenderParamHandler>().SetGenderFemale(false);
        Host.Frame();
        Assert.Equal(7, Tints(hair).Length);
        Assert.Equal(new Color(0.3529412f, 0.25490198f, 0.3372549f), Tints(hair)[0]);
        Assert.Equal(10, Tints(underwear).Length);
        Assert.True(hair.ItemTemplate);
        // The static update flag is back at 0 after the frame.
        Assert.Equal(0, ColorListControl.update);
    }

    [Fact]
    public void HairColourPickerShowsTheParameterWithoutWritingItAndWritesSliderMoves()
    {
        var scene = Build();
        scene.Collector.SetParam("/Gender", AvatarGender.Male);
        var material = scene.Male.avatarInfo.GetPartIfExisting("hair").renderers[0].materials[0];
        // Written straight into Params, so no setter runs and the hair material keeps its colour.
        scene.Collector.Params["/Hair/HairColor"] = Color.red;
        var picker = Picker(scene.Canvas);
        var handler = picker.gameObject.AddComponent<ColorUpdateHandler>();
        handler.paramPath = "/Hair/HairColor";
        handler.ParamCollector = scene.Collector;
        handler.colorPicker = picker;
        picker.onColorChanged.AddListener(handler.OnColorUpdated);
        var raised = new List<Color>();
        picker.onColorChanged.AddListener(raised.Add);
        // On the first frame the handler shows the parameter in the picker: red gives hue 0,
        // saturation 1 and value 1, and onColorChanged is raised once.
        Host.Frame();
        Assert.Equal(new[] { 0f, 1f, 1f }, new[] { picker.HueSlider.value, picker.SaturationSlider.value, picker.ValueSlider.value });
        Assert.Equal(new[] { Color.red }, raised);
        // Each gradient's material gets the other two components, here both 1.
        Assert.Equal(new[] { 1f, 1f }, new[] { picker.SaturationGradient.material.GetFloat("_Value"), picker.ValueGradient.material.GetFloat("_Saturation") });
        // The material still has its earlier colour, so showing the value did not write it to the
        // avatar.
        Assert.Equal(new Color(0.2527f, 0.2527f, 0.2527f, 1f), material.GetColor("_MainColor"));

        // Hue 0.5 with full saturation and value gives cyan, and this slider move is written to
        // the parameter.
        picker.HueSlider.value = 0.5f;
        Assert.Equal("RGBA(0.000, 1.000, 1.000, 1.000)", picker.SelectedColor.ToString());
        Assert.Equal(picker.SelectedColor, scene.Collector.GetParam("/Hair/HairColor"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void ColourConversionCoversEveryHueSectorAndGreyAndThePickerWrapsHue()
    {
        string[] sectors = { "1.000, 0.500, 0.000", "0.500, 1.000, 0.000", "0.000, 1.000, 0.500", "0.000, 0.500, 1.000", "0.500, 0.000, 1.000", "1.000, 0.000, 0.500" };
        for (int k = 0; k < 6; k++)
        {
            // Hue at the middle of sector k; for k = 0 that is 0.5 / 6, about 0.083, which gives
            // red 1, green 0.5 and blue 0.
            float hue = (k + 0.5f) / 6;
            var rgb = ColorUtil.HSV2RGB(hue, 1, 1);
            Assert.Equal("RGBA(" + sectors[k] + ", 1.000)", rgb.ToString());
            // Converting back recovers the hue to four decimals.
            Assert.Equal(hue, ColorUtil.RGB2HSV(rgb).x, 4);
        }
        // Hue 1 wraps round to red, as hue 0 does.
        Assert.Equal(Color.red, ColorUtil.HSV2RGB(1, 1, 1));
        // A grey has no hue and no saturation, only its value of 0.4; black gives all zeros.
        Assert.Equal(new Vector3(0, 0, 0.4f), ColorUtil.RGB2HSV(new Color(0.4f, 0.4f, 0.4f)));
        Assert.Equal(Vector3.zero, ColorUtil.RGB2HSV(Color.black));

        var picker = Picker(null);
        // Hue 1.25 wraps to 0.25, the middle of sector 1 (0.5, 1, 0); -0.25 wraps to 0.75, the
        // middle of sector 4 (0.5, 0, 1).
        picker.OnColorHueChanged(1.25f);
        Assert.Equal("RGBA(0.500, 1.000, 0.000, 1.000)", picker.SelectedColor.ToString());
        picker.OnColorHueChanged(-0.25f);
        Assert.Equal("RGBA(0.500, 0.000, 1.000, 1.000)", picker.SelectedColor.ToString());
    }

    [Fact]
    public void TouchInsideTheImageSamplesTheTextureAndMovesThePenUntilPointerUp()
    {
        var image = Scene.Ui("Palette", null, 300, 100, 100, 50).AddComponent<Image>();
        image.rectTransform.pivot = Vector2.zero;
        var control = image.gameObject.AddComponent<ColorTextureControl>();
        control.colorImage = image;
        control.icon = Scene.Widget<Image>("Icon", null);
        control.pen = Scene.Ui("Pen", null, 10, 10);
        control.sourceTex = new Texture2D(30, 10);
        control.sourceTex.SetPixel(15, 5, Color.red);
        var raised = new List<Color>();
        control.onColorChanged.AddListener(raised.Add);
        Input.touches = new[] { new Touch { position = new Vector2(250, 100), phase = TouchPhase.Moved } };
        // Pointer down starts sampling; each frame then reads the first touch.
        control.OnPointerDown(new PointerEventData(null));
        Host.Frame();
        // The touch is inside the image, so the pixel under it is raised, and the icon takes that
        // colour while the pen moves to the touch.
        Assert.Equal(new[] { Color.red }, raised);
        Assert.Equal(Color.red, control.icon.color);
        Assert.Equal(new Vector3(250, 100, 0), control.pen.transform.position);

        // This touch lies outside the image and raises nothing.
        Input.touches = new[] { new Touch { position = new Vector2(90, 100), phase = TouchPhase.Moved } };
        Host.Frame();
        // A texture swapped mid-drag is used by the next sample.
        control.sourceTex = new Texture2D(30, 40);
        control.sourceTex.SetPixel(15, 30, Color.blue);
        Input.touches = new[] { new Touch { position = new Vector2(250, 160), phase = TouchPhase.Moved } };
        Host.Frame();
        Assert.Equal(Color.blue, raised.Last());
        Assert.Equal(new Vector3(250, 250, 0), control.pen.transform.position);
        // After pointer up, touches no longer sample, so the count stays at 2.
        control.OnPointerUp(new PointerEventData(null));
        Input.touches = new[] { new Touch { position = new Vector2(110, 60), phase = TouchPhase.Moved } };
        Host.Frame();
        Assert.Equal(2, raised.Count);
        Assert.Empty(Errors);
    }

    [Fact]
    public void ParameterWidgetsCarryAFaceWeightFromTheCollectorToEventsAndBack()
    {
        var scene = Build();
        var host = Scene.Make("Widgets", scene.Root.transform);
        host.SetActive(false);
        var getter = host.AddComponent<ParameterGetter>();
        getter.ParamCollector = scene.Collector;
        getter.ValueType = ParameterGetter.ParamValueType.Float;
        getter.ParamPath = "/Face/Brow/mei_nei_shangxia";
        var setter = host.AddComponent<ParameterSetter>();
        setter.ParamCollector = scene.Collector;
        setter.ParamPath = getter.ParamPath;
        var seen = new List<float>();
        getter.FloatOnEnable.AddListener(seen.Add);
        getter.FloatOnUpdate.AddListener(seen.Add);
        getter.FloatOnInvoke.AddListener(seen.Add);
        // Enabling raises FloatOnEnable with the stored value, which is 0 before any write.
        host.SetActive(true);
        // The setter writes 0.5, and both the next frame's update and the explicit Invoke raise
        // it.
        setter.SetValue(0.5f);
        Host.Frame();
        getter.Invoke();
        Assert.Equal(new[] { 0f, 0.5f, 0.5f }, seen);
        Assert.Empty(Errors);
    }

    [Fact]
    public void ColourGetterRaisesTheStoredColourAndConditionalSettersWriteOnlyWhenTrue()
    {
        var collector = Build().Collector;
        var host = Scene.Make("Widgets", null);
        host.SetActive(false);
        var colors = host.AddComponent<ColorParameterGetter>();
        colors.ParamCollector = collector;
        colors.ParamPath = "/Face/Eye/EyeColor";
        var seen = new List<Color>();
        colors.OnEnabled.AddListener(seen.Add);
        colors.OnUpdate.AddListener(seen.Add);
        colors.OnInvoke.AddListener(seen.Add);
        var setter = host.AddComponent<ParameterSetter>();
        setter.ParamCollector = collector;
        setter.ParamPath = colors.ParamPath;
        // The colour is written before activation, so the enable event already sees blue.
        setter.SetValue(Color.blue);
        host.SetActive(true);
        Host.Frame();
        colors.Invoke();
        Assert.Equal(new[] { Color.blue, Color.blue, Color.blue }, seen);

        // A conditional setter leaves the parameter alone on false and writes its default for that
        // type on true.
        void Conditional(string path, System.Action<bool> set, object expected)
        {
            setter.ParamPath = path;
            var before = collector.GetParam(path);
            set(false);
            Assert.Equal(before, collector.GetParam(path));
            set(true);
            Assert.Equal(expected, collector.GetParam(path));
        }
        // The int and float defaults are set here; colour and string keep their own, which the
        // expected values show as white and empty.
        setter.DefaultInt = 1;
        setter.DefaultFloat = 0.25f;
        Conditional("/Hair/HairIndex", setter.SetIntConditional, 1);
        Conditional("/Skin/Melanin", setter.SetFloatConditional, 0.25f);
        Conditional("/Face/Eye/EyeColor", setter.SetColorConditional, Color.white);
        Conditional("/Name", setter.SetStringConditional, "");
    }
}
