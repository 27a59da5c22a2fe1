/*
 * Exercises camera position switching, touch-driven character turning, device quality presets,
 * background shadow settings and a position constraint inside a simulated scene. Rig builds a
 * camera with two positions and a half-scale render image, then plays it past its switch guard.
 * Rotator adds a canvas, one UI image and an avatar on top of Rig. Touch, Pinch and Release set
 * Input.touches and advance frames, so each gesture is written as a sequence of touch phases.
 * Quality runs QualityManager for a given device name and returns the skin material whose shading
 * keywords Shading reads.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Xunit;

public class ViewTests : SceneTest
{
    /// <summary>A camera with two positions (scales 1 and 0.5), started and played past the 0.3 s guard.</summary>
    static CameraPosSwitcher Rig()
    {
        var go = Scene.Make("Camera", null);
        // Inactive while the components and lists are filled, so nothing starts with empty lists.
        go.SetActive(false);
        var camera = go.AddComponent<Camera>();
        go.AddComponent<MultiResolutionRender>().UIImage = Scene.Widget<RawImage>("View", null);
        var switcher = go.AddComponent<CameraPosSwitcher>();
        switcher.ControlCamera = camera;
        switcher.CameraPosList = new List<Transform> { Scene.Make("Far", null).transform, Scene.Make("Near", null).transform };
        // Only the second position is moved and turned. The first stays at the origin, which the
        // later return to index 0 checks.
        switcher.CameraPosList[1].position = new Vector3(0, 1, 2);
        switcher.CameraPosList[1].rotation = Quaternion.Euler(0, 180, 0);
        switcher.RenderScaleList = new List<float> { 1, 0.5f };
        go.SetActive(true);
        Host.Frames(10);
        return switcher;
    }

    [Fact]
    public void CameraMovesBetweenPositionsAndRenderScaleFollows()
    {
        var switcher = Rig();
        var camera = switcher.ControlCamera;
        var image = camera.GetComponent<MultiResolutionRender>().UIImage;
        // At full scale, the render image stays hidden.
        Assert.False(image.gameObject.activeSelf);

        // Scale 0.5 is expected to give 320 by 180, half of 640 by 360. That texture sits on a
        // child camera and is shown through the RawImage.
        switcher.ToCamera(1);
        Assert.Equal(new Vector3(0, 1, 2), camera.transform.position);
        Assert.Equal(180, camera.transform.eulerAngles.y, 3);
        var texture = camera.transform.GetChild(0).GetComponent<Camera>().targetTexture;
        Assert.Equal(new[] { 320, 180 }, new[] { texture.width, texture.height });
        Assert.Same(texture, image.texture);
        Assert.True(image.gameObject.activeSelf);

        // The mask is set to 1 so the return can be seen to reset it to -1. Ten frames clear the
        // guard, and ToNextCamera wraps from 1 to 0, removing the child camera and hiding the
        // image.
        camera.cullingMask = 1;
        Host.Frames(10);
        switcher.ToNextCamera();
        Assert.Equal(0, switcher.curCamIndexNum());
        Assert.Equal(Vector3.zero, camera.transform.position);
        Assert.Equal(0, camera.transform.childCount);
        Assert.False(image.gameObject.activeSelf);
        Assert.Equal(-1, camera.cullingMask);
        Assert.Empty(Errors);
    }

    [Fact]
    public void SwitchesTooSoonOrPastTheListAreIgnored()
    {
        var switcher = Rig();
        switcher.ToCamera(1);
        Host.Frame();
        // One frame after a switch is still inside the guard, so this request is dropped.
        switcher.ToCamera(0);
        Assert.Equal(1, switcher.curCamIndexNum());

        Host.Frames(10);
        // Index 2 is past the two-entry list, so it changes neither the index nor the camera
        // position.
        switcher.ToCamera(2);
        Assert.Equal(1, switcher.curCamIndexNum());
        Assert.Equal(new Vector3(0, 1, 2), switcher.ControlCamera.transform.position);
        Assert.Empty(Errors);
    }

    /// <summary>A rotator on an avatar beside its assembler, a canvas with one image at x 560..640, y 60..140.</summary>
    static SimpleCharacterRotator Rotator()
    {
        var switcher = Rig();
        var canvas = Scene.Ui("Canvas", null, 640, 360);
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<GraphicRaycaster>();
        // The image is 80 by 80, centred at (600,100), covering x 560..640 and y 60..140. Touches
        // at x 600 land on it; touches at 100 or 120 do not.
        Scene.Ui("Button", canvas.transform, 80, 80, 600, 100).AddComponent<Image>();
        var avatar = Scene.Make("Avatar", null);
        avatar.SetActive(false);
        avatar.AddComponent<AvatarAssembler>();
        var rotator = avatar.AddComponent<SimpleCharacterRotator>();
        rotator.CharacterTransform = avatar.transform;
        rotator.MainCanvas = canvas.GetComponent<Canvas>();
        rotator.MainCamera = switcher.ControlCamera;
        avatar.SetActive(true);
        Host.Frame();
        return rotator;
    }

    static void Touch(TouchPhase phase, float x, float dx = 0)
    {
        // Every touch is at y 100, and dx goes into deltaPosition, which a drag reads.
        Input.touches = new[] { new Touch { position = new Vector2(x, 100), deltaPosition = new Vector2(dx, 0), phase = phase } };
        Host.Frame();
    }

    static void Pinch(TouchPhase phase, float spread)
    {
        // Two touches centred on x 300, 2 * spread apart: spread 50 gives 100 pixels and 80 gives
        // 160.
        Input.touches = new[]
        {
            new Touch { position = new Vector2(300 - spread, 100), phase = phase },
            new Touch { position = new Vector2(300 + spread, 100), phase = phase },
        };
        Host.Frame();
    }

    static void Release(int frames)
    {
        Input.touches = new Touch[0];
        Host.Frames(frames);
    }

    [Fact]
    public void DragTurnsCharacterAboutY()
    {
        var rotator = Rotator();
        Touch(TouchPhase.Began, 100);
        Touch(TouchPhase.Moved, 120, 20);
        // A 20 pixel drag to the right gives a negative y angle, between -79 and -1 while the
        // finger is still down.
        Assert.InRange(Mathf.DeltaAngle(0, rotator.CharacterTransform.eulerAngles.y), -79, -1);
        Release(30);
        // After release the turn keeps going and settles at 280 degrees, that is -80, compared to
        // zero decimals.
        Assert.Equal(280, rotator.CharacterTransform.eulerAngles.y, 0);
        Assert.Empty(Errors);
    }

    [Fact]
    public void PinchAndDoubleTapSwitchCameraAndNearShadows()
    {
        // Starts with detail shadows on, so the pinch can be seen to turn them off.
        AvatarAssembler.showDetailShadow = true;
        var rotator = Rotator();
        var switcher = rotator.MainCamera.GetComponent<CameraPosSwitcher>();
        Touch(TouchPhase.Began, 100);
        Pinch(TouchPhase.Began, 50);
        // Spreading from 100 to 160 pixels moves to the near camera, index 1, and turns detail
        // shadows off. The one-finger drag that follows does not turn the character.
        Pinch(TouchPhase.Moved, 80);
        Assert.Equal(1, switcher.curCamIndexNum());
        Assert.False(AvatarAssembler.showDetailShadow);
        Touch(TouchPhase.Moved, 120, 20);
        Assert.Equal(0, rotator.CharacterTransform.eulerAngles.y);

        Release(10);
        // Began, Ended, Began at the same spot acts as a double tap: back to camera 0 with detail
        // shadows on again.
        Touch(TouchPhase.Began, 100);
        Touch(TouchPhase.Ended, 100);
        Touch(TouchPhase.Began, 100);
        Assert.Equal(0, switcher.curCamIndexNum());
        Assert.True(AvatarAssembler.showDetailShadow);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TouchesOnUiGraphicsAreIgnored()
    {
        var rotator = Rotator();
        Touch(TouchPhase.Began, 100);
        // A drag over the button and a double tap on it change neither the angle nor the camera.
        Touch(TouchPhase.Moved, 600, 20);
        Touch(TouchPhase.Began, 600);
        Touch(TouchPhase.Ended, 600);
        Touch(TouchPhase.Began, 600);
        Release(10);
        Assert.Equal(0, rotator.CharacterTransform.eulerAngles.y);
        Assert.Equal(0, rotator.MainCamera.GetComponent<CameraPosSwitcher>().curCamIndexNum());
        Assert.Empty(Errors);
    }

    /// <summary>Plays QualityManager Start on a device against presets Phone (High) and Tablet (Custom: no shadow, low).</summary>
    static Material Quality(string device, out Light light)
    {
        // deviceModel picks a preset by SpecName. The unmatched name in the later test falls back
        // to Default.
        SystemInfo.deviceModel = device;
        var specs = ScriptableObject.CreateInstance<SpecInfoListAsset>();
        specs.Default = new SpecInfo { EnableShadow = false, ShadingQuality = 1 };
        specs.SpecInfoList.Add(new SpecItem { SpecName = "Phone", SpecLevel = SpecLevelEnum.High });
        specs.SpecInfoList.Add(new SpecItem { SpecName = "Tablet", SpecLevel = SpecLevelEnum.Custom, Definition = new SpecInfo { EnableShadow = false, ShadingQuality = 0 } });
        var go = Scene.Make("Quality", null);
        go.SetActive(false);
        var manager = go.AddComponent<QualityManager>();
        manager.Specs = specs;
        light = manager.MainLight = go.AddComponent<Light>();
        light.shadows = LightShadows.Soft;
        manager.AvatarObject = Scene.Make("Avatar", go.transform);
        var skin = Scene.Make("Body", manager.AvatarObject.transform).AddComponent<SkinnedMeshRenderer>();
        var material = new Material(Shader.Find("DALRAZO/MHFSkin_G"));
        // All three shading keywords start on, so Shading shows which ones the manager leaves
        // enabled.
        foreach (var level in new[] { "HIGH", "MEDIUM", "LOW" }) material.EnableKeyword("SHADING_QUALITY_" + level);
        skin.sharedMaterials = new[] { material };
        go.SetActive(true);
        Host.Frame();
        // Read from the renderer after the frame, not from the local material variable.
        return skin.sharedMaterial;
    }

    static string Shading(Material material)
    {
        return string.Join(",", new[] { "HIGH", "MEDIUM", "LOW" }.Where(level => material.IsKeywordEnabled("SHADING_QUALITY_" + level)));
    }

    [Fact]
    public void DevicePresetSetsShadowsAndShading()
    {
        Light light;
        var material = Quality("Phone", out light);
        // The High preset turns the light's soft shadows into hard ones and leaves only HIGH
        // enabled.
        Assert.Equal(LightShadows.Hard, light.shadows);
        Assert.Equal("HIGH", Shading(material));
        Assert.Empty(Errors);
    }

    [Fact]
    public void CustomPresetUsesItsDefinitionAndUnknownDeviceTheDefault()
    {
        Light light;
        // The custom definition (shadow off, ShadingQuality 0) gives no shadows and LOW. The
        // default's ShadingQuality 1 gives MEDIUM.
        var material = Quality("Tablet", out light);
        Assert.Equal(LightShadows.None, light.shadows);
        Assert.Equal("LOW", Shading(material));

        material = Quality("Unknown", out light);
        Assert.Equal(LightShadows.None, light.shadows);
        Assert.Equal("MEDIUM", Shading(material));
        Assert.Empty(Errors);
    }

    [Fact]
    public void BackgroundSwitchesOffShadowCastingSkinsOnly()
    {
        var background = Scene.Make("Background", null);
        var casting = Scene.Make("Casting", background.transform).AddComponent<SkinnedMeshRenderer>();
        var other = Scene.Make("Other", background.transform).AddComponent<SkinnedMeshRenderer>();
        // Casting keeps the default shadow mode, while other is set to TwoSided. Only the first is
        // expected to change: shadows off, none received, one-bone skinning.
        other.shadowCastingMode = ShadowCastingMode.TwoSided;
        background.AddComponent<AddBackgroundTemp>();
        Host.Frame();
        Assert.Equal(ShadowCastingMode.Off, casting.shadowCastingMode);
        Assert.False(casting.receiveShadows);
        Assert.Equal(SkinQuality.Bone1, casting.quality);
        Assert.Equal(ShadowCastingMode.TwoSided, other.shadowCastingMode);
        Assert.True(other.receiveShadows);
        Assert.Equal(SkinQuality.Auto, other.quality);
    }

    [Fact]
    public void ConstrainedAxesFollowTargetWorldPosition()
    {
        var holder = Scene.Make("Holder", null);
        holder.transform.position = new Vector3(1, 0, 0);
        var target = Scene.Make("Target", holder.transform).transform;
        target.localPosition = new Vector3(0, 2, 3);
        var follower = Scene.Make("Follower", null);
        follower.transform.position = new Vector3(0, 5, 0);
        var constraint = follower.AddComponent<PositionConstraint>();
        constraint.Target = target;
        constraint.Y_Constraint = false;
        Host.Frame();
        // The target's world position is holder (1,0,0) plus local (0,2,3), which is (1,2,3). With
        // Y unconstrained, the follower keeps y 5, giving (1,5,3).
        Assert.Equal(new Vector3(1, 5, 3), follower.transform.position);

        // Moving the holder to x 4 is followed on the next frame, so the constraint applies every
        // frame, not just once.
        holder.transform.position = new Vector3(4, 0, 0);
        Host.Frame();
        Assert.Equal(new Vector3(4, 5, 3), follower.transform.position);
        Assert.Empty(Errors);
    }
}
