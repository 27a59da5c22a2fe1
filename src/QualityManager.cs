/*
 * At Start, picks a quality preset by comparing SystemInfo.deviceModel exactly against the
 * SpecName entries in a SpecInfoListAsset. It applies the preset by setting the main light's
 * shadows and switching shading keywords on the avatar's skinned-mesh materials. The first
 * matching entry wins, and a device with no entry gets Specs.Default. A Custom entry supplies its
 * own Definition instead of the shared High, Medium or Low preset.
 */
using UnityEngine;

public class QualityManager : MonoBehaviour {
    public SpecInfoListAsset Specs;

    public GameObject AvatarObject;
    public Light MainLight;
    public Camera MainCamera;

    public GameObject[] FakeShadowPlanes;
    public GameObject[] BackgroundObjects;

	// Use this for initialization
	void Start () {
        SpecItem spec = null;

        foreach (var item in Specs.SpecInfoList) {
            if (item.SpecName == SystemInfo.deviceModel) {
                spec = item;
                break;
            }
        }

        if (spec != null) {
            if (spec.SpecLevel == SpecLevelEnum.Custom) ChangeSpecLevel(spec.Definition);
            else if (spec.SpecLevel == SpecLevelEnum.High) ChangeSpecLevel(Specs.HighSpec);
            else if (spec.SpecLevel == SpecLevelEnum.Medium) ChangeSpecLevel(Specs.MediumSpec);
            else if (spec.SpecLevel == SpecLevelEnum.Low) ChangeSpecLevel(Specs.LowSpec);
        } else {
            ChangeSpecLevel(Specs.Default);
        }
	}

    private void ChangeMaterialKeyword(Material mtl, string name, bool enable) {
        if (enable)
            mtl.EnableKeyword(name);
        else
            mtl.DisableKeyword(name);
    }

    private void ChangeSpecLevel(SpecInfo spec) {
        if (spec.EnableShadow) MainLight.shadows = LightShadows.Hard;
        else MainLight.shadows = LightShadows.None;

        var renderers = AvatarObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (var renderer in renderers) {
            // Reading materials gives this renderer its own material instances, so the keyword
            // changes reach only the avatar and not other users of the same material assets.
            var mtls = renderer.materials;
            foreach (var mtl in mtls) {
                // ShadingQuality 0, 1 or 2 leaves exactly one of the three keywords enabled; any
                // other value disables all three.
                ChangeMaterialKeyword(mtl, "SHADING_QUALITY_HIGH", spec.ShadingQuality == 2);
                ChangeMaterialKeyword(mtl, "SHADING_QUALITY_MEDIUM", spec.ShadingQuality == 1);
                ChangeMaterialKeyword(mtl, "SHADING_QUALITY_LOW", spec.ShadingQuality == 0);
            }
        }
    }
}
