/*
 * Exercises ParameterCollector end to end. Setting a value by path switches between the male and
 * female avatars, swaps parts, and sets face weights, material floats, colours and tattoo
 * keywords. Further tests cover resets, reapplying values after a part changes, saving and loading
 * character XML from files and strings, random presets, the decoded upload string, armour sets,
 * and the types given to loaded values. The helpers read the worn part by slot name and its
 * materials from c.Avatar, and Female builds the scene with the female avatar selected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using UnityEngine;
using Xunit;

public class ParameterCollectorTests : SceneTest
{
    static Material[] Materials(AvatarAssembler avatar, string shader)
    {
        // Gathers every material on the avatar's skinned renderers whose shader has the given
        // name.
        return avatar.GetComponentsInChildren<SkinnedMeshRenderer>().SelectMany(r => r.materials).Where(m => m.shader.name == shader).ToArray();
    }

    static AvatarPartInfo Part(ParameterCollector c, string part)
    {
        return c.Avatar.avatarInfo.GetPartIfExisting(part);
    }

    static Material FaceMaterial(ParameterCollector c, int index)
    {
        // Index 0 is the face skin material, which carries melanin and the tattoo. Index 1 carries
        // the iris colour.
        return Part(c, "face").renderers[0].materials[index];
    }

    static Scene Female()
    {
        var scene = Build();
        scene.Collector.SetParam("/Gender", AvatarGender.Female);
        return scene;
    }

    [Fact]
    public void ParametersReachTheActiveAvatar()
    {
        var scene = Build();
        var c = scene.Collector;
        c.Initialize();
        c.SetParam("/Gender", AvatarGender.Female);
        Assert.True(scene.Female.gameObject.activeSelf);
        Assert.False(scene.Male.gameObject.activeSelf);
        // Once Female is selected, the defaults read back as grey 0.5 eyes, brow weight 0 and hair
        // f_hair0.
        Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 1f), c.GetParam("/Face/Eye/EyeColor"));
        Assert.Equal(0f, c.GetParam("/Face/Brow/mei_nei_shangxia"));
        Assert.Equal("f_hair0", Part(c, "hair").asset.name);

        c.SetParam("/Hair/HairIndex", 1);
        c.SetParam("/Face/Brow/mei_nei_shangxia", 0.5f);
        c.SetParam("/Skin/Melanin", 0.7f);
        c.SetParam("/Hair/HairColor", Color.red);
        Assert.Equal("f_hair1", Part(c, "hair").asset.name);
        Assert.Equal(0.5f, scene.Female.GetComponent<FaceCustomizer>().GetWeight("/Brow/mei_nei_shangxia"));
        // Exactly three skin materials on the female avatar must carry the melanin value.
        Assert.Equal(3, Materials(scene.Female, "DALRAZO/MHFSkin_G").Count(m => m.GetFloat("_Melanin") == 0.7f));
        Assert.Equal(Color.red, Materials(scene.Female, "DALRAZO/DALRAZOHair_G").Single().GetColor("_MainColor"));

        c.SetParam("/Face/TattooIndex", 1);
        Assert.Same(scene.FemaleTattoos.Tattoos[1].Diffuse, FaceMaterial(c, 0).GetTexture("_TattooTex"));
        Assert.True(FaceMaterial(c, 0).IsKeywordEnabled("TATTOO_ON"));
        // Tattoo 0 clears the texture and switches the keyword from TATTOO_ON to TATTOO_OFF.
        c.SetParam("/Face/TattooIndex", 0);
        Assert.Null(FaceMaterial(c, 0).GetTexture("_TattooTex"));
        Assert.True(FaceMaterial(c, 0).IsKeywordEnabled("TATTOO_OFF"));
        Assert.False(FaceMaterial(c, 0).IsKeywordEnabled("TATTOO_ON"));

        // Switching to Male must show Melanin back at 0 and hair m_hair0.
        c.SetParam("/Gender", AvatarGender.Male);
        Assert.True(scene.Male.gameObject.activeSelf);
        Assert.False(scene.Female.gameObject.activeSelf);
        Assert.Equal(0f, c.GetParam("/Skin/Melanin"));
        Assert.Equal("m_hair0", Part(c, "hair").asset.name);

        c.SetParam("/Skin/Melanin", 0.3f);
        // A plain reset clears Melanin but keeps the gender. A full reset also clears
        // currentParamFile, sets the gender to Unknown and hides the male avatar.
        c.ResetParams();
        Assert.Equal(0f, c.GetParam("/Skin/Melanin"));
        Assert.Equal(AvatarGender.Male, c.GetParam("/Gender"));
        c.currentParamFile = "x";
        c.ResetParams(true);
        Assert.Null(c.currentParamFile);
        Assert.Equal(AvatarGender.Unknown, c.GetParam("/Gender"));
        Assert.False(scene.Male.gameObject.activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void ResetReturnsTheFaceToTheProfileDefaults()
    {
        var scene = Build();
        var c = scene.Collector;
        c.SetParam("/Gender", AvatarGender.Male);
        var brow = TransformUtility.FindTransformByName(scene.Male.transform, "Brow_L");
        c.SetParam("/Face/Brow/mei_nei_shangxia", 0.5f);
        Host.Frame();
        Assert.NotEqual(Vector3.zero, brow.localPosition);

        // After the reset and one frame, the bone must be back at zero along with the weight.
        c.ResetParams();
        Host.Frame();
        Assert.Equal(0f, c.GetParam("/Face/Brow/mei_nei_shangxia"));
        Assert.Equal(Vector3.zero, brow.localPosition);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TriggersReapplyDependantsOnTheNewParts()
    {
        var scene = Female();
        var c = scene.Collector;
        c.SetParam("/Hair/HairColor", Color.red);
        c.SetParam("/Hair/HairIndex", 1);
        Assert.Equal(Color.red, Part(c, "hair").renderers[0].materials[0].GetColor("_MainColor"));

        c.SetParam("/Face/Eye/EyeColor", Color.blue);
        c.SetParam("/Skin/Melanin", 0.7f);
        c.SetParam("/Face/TattooIndex", 1);
        c.SetParam("/Face/Brow/mei_nei_shangxia", 0.5f);
        // The weight is zeroed on the customizer alone while the collector still holds 0.5.
        // Changing the face must bring back 0.5, so the new face takes its values from the
        // collector.
        c.Customizer.SetWeight("/Brow/mei_nei_shangxia", 0f);
        var oldSkin = FaceMaterial(c, 0);

        c.SetParam("/Face/FaceIndex", 0);

        // The face change must produce a new skin material that still carries melanin, the tattoo
        // and the eye colour.
        Assert.NotSame(oldSkin, FaceMaterial(c, 0));
        Assert.Equal(0.7f, FaceMaterial(c, 0).GetFloat("_Melanin"));
        Assert.True(FaceMaterial(c, 0).IsKeywordEnabled("TATTOO_ON"));
        Assert.Equal(Color.blue, FaceMaterial(c, 1).GetColor("_IrisColor"));
        Assert.Equal(0.5f, c.Customizer.GetWeight("/Brow/mei_nei_shangxia"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void SavedCharacterLoadsBackToTheSameParameters()
    {
        var scene = Female();
        var c = scene.Collector;
        c.SetParam("/Hair/HairIndex", 1);
        c.SetParam("/Hair/HairColor", new Color(0.1f, 0.25f, 0.5f, 1f));
        c.SetParam("/Face/Brow/mei_nei_shangxia", 0.25f);
        c.SetParam("/Skin/Melanin", 0.5f);
        c.SetParam("/Name", "Ann");
        var file = Path.Combine(Folder, "a.chrxml");
        c.SaveToFile(file);
        // A copy of the parameters is taken before later changes, so it can be compared after each
        // load.
        var saved = new Dictionary<string, object>(c.Params);
        // Colours are written as RGBA text with three decimals.
        Assert.Contains("value=\"RGBA(0.100, 0.250, 0.500, 1.000)\"", File.ReadAllText(file));

        // Switching to Male first means the load itself has to restore the female avatar and hair
        // f_hair1.
        c.SetParam("/Gender", AvatarGender.Male);
        c.LoadFromFile(file);
        Assert.Equal(saved, c.Params);
        Assert.Equal(file, c.currentParamFile);
        Assert.Equal("f_hair1", Part(c, "hair").asset.name);

        c.SetParam("/Gender", AvatarGender.Male);
        // This overload takes the XML text itself, not a path.
        c.LoadFromResourcesFile(File.ReadAllText(file));
        Assert.Equal(saved, c.Params);

        // TmpSaveParams leaves the parameters as they are and writes character0.chrxml into
        // Folder, the persistent data path.
        c.TmpSaveParams();
        Assert.Equal(saved, c.Params);
        Assert.Contains("value=\"Ann\"", File.ReadAllText(Path.Combine(Folder, "character0.chrxml")));
        Assert.Empty(Errors);
    }

    [Fact]
    public void RandomPresetMatchesGenderAndFaceAndKeepsHairAndMelanin()
    {
        var scene = Female();
        var c = scene.Collector;
        c.SetParam("/Hair/HairIndex", 1);
        c.SetParam("/Skin/Melanin", 0.7f);

        // Randomising must keep the gender, the hair index and melanin, and must push the new eye
        // weight into the customizer as well.
        c.RandomizeParams();

        Assert.Equal(AvatarGender.Female, c.GetParam("/Gender"));
        Assert.Equal(1, c.GetParam("/Hair/HairIndex"));
        Assert.Equal(0.7f, c.GetParam("/Skin/Melanin"));
        Assert.Equal("f_hair1", Part(c, "hair").asset.name);
        // The values are formatted to two decimals, the way they appear in the preset text, so
        // that one preset file must contain both weights and both colours.
        string preset = string.Format("<Param name=\"/Face/Brow/mei_nei_shangxia\" value=\"{0:0.00}\" /><Param name=\"/Face/Eye/yan_sx\" value=\"{1:0.00}\" />",
            c.GetParam("/Face/Brow/mei_nei_shangxia"), c.GetParam("/Face/Eye/yan_sx"));
        string colours = "EyeColor\" value=\"" + c.GetParam("/Face/Eye/EyeColor") + "\" /><Param name=\"/Hair/HairColor\" value=\"" + c.GetParam("/Hair/HairColor");
        var files = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), "preSetChar10*.xml");
        Assert.Contains(files, f => File.ReadAllText(f).Contains(preset) && File.ReadAllText(f).Contains(colours));
        Assert.Equal((float)c.GetParam("/Face/Eye/yan_sx"), c.Customizer.GetWeight("/Eye/yan_sx"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void UploadDataHoldsGenderIdsColoursTattooAndFaceWeights()
    {
        var scene = Female();
        var c = scene.Collector;
        c.SetParam("/Hair/HairIndex", 1);
        c.SetParam("/Face/TattooIndex", 1);
        c.SetParam("/Hair/HairColor", Color.red);
        c.SetParam("/Skin/Melanin", 0.5f);
        c.SetParam("/Face/Brow/mei_nei_shangxia", 0.1234f);
        c.SetParam("/Face/Eye/yan_sx", 0.5f);

        var data = WebUtility.UrlDecode(c.getUploadUrlData());

        // Gender 1 is female. Skin 0.5 appears as 50, and red hair as 16711680, which is 0xFF0000.
        // After the first number come 46 entries: 123 for the 0.1234 brow weight, then 45 slots
        // where only the 13th, yan_sx at 0.5, reads 500, and the string ends with a bar.
        Assert.Equal("gender=1&face_id=1&hair_id=2&underclothes_id=1&skin_color=50&hair_color=16711680&inner_color=16777215"
            + "&eye_ball=50&eye_color=8355711&face_tattoo_index=29001&face_tattoo_color=8355711&facial_info_new=46|123"
            + string.Concat(Enumerable.Range(1, 45).Select(i => i == 13 ? "|500" : "|0")) + "|", data);
        // Once Male is selected, the string starts with gender 0 and the tattoo index is 19000.
        c.SetParam("/Gender", AvatarGender.Male);
        data = WebUtility.UrlDecode(c.getUploadUrlData());
        Assert.StartsWith("gender=0&", data);
        Assert.Contains("&face_tattoo_index=19000&", data);
        Assert.Empty(Errors);
    }

    [Fact]
    public void ArmorSetIndexOneAppliesWholebodySetOne()
    {
        var scene = Female();
        // Armour set 1 must put f_body1 on the body slot.
        scene.Collector.SetParam("/ArmorSetIndex", 1);
        Assert.Equal("f_body1", Part(scene.Collector, "body").asset.name);
        Assert.Empty(Errors);
    }

    [Fact]
    public void FirstMatchingSettingTypesFacePaths()
    {
        var scene = Female();
        var c = scene.Collector;
        // Values loaded as text must become int for the two index paths, and the RGBA text must
        // reach the iris as blue.
        c.LoadFromResourcesFile("<Character><Parameters><Param name=\"/Gender\" value=\"Female\" /><Param name=\"/Face/FaceIndex\" value=\"0\" />"
            + "<Param name=\"/Face/TattooIndex\" value=\"1\" /><Param name=\"/Face/Eye/EyeColor\" value=\"RGBA(0.000, 0.000, 1.000, 1.000)\" /></Parameters></Character>");

        Assert.IsType<int>(c.GetParam("/Face/FaceIndex"));
        Assert.IsType<int>(c.GetParam("/Face/TattooIndex"));
        Assert.True(FaceMaterial(c, 0).IsKeywordEnabled("TATTOO_ON"));
        Assert.Equal(Color.blue, FaceMaterial(c, 1).GetColor("_IrisColor"));
        // The tattoo index must not be taken for a face weight, so its customizer weight stays 0.
        Assert.Equal(0f, c.Customizer.GetWeight("/TattooIndex"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void StoredValuesDefaultsIntGenderAndGenderFirstLoad()
    {
        var scene = Build();
        var c = scene.Collector;
        // The int 1 is stored as AvatarGender.Female and also switches the active avatar.
        c.SetParam("/Gender", 1);
        Assert.Equal(AvatarGender.Female, Assert.IsType<AvatarGender>(c.GetParam("/Gender")));
        Assert.True(scene.Female.gameObject.activeSelf);

        // Reading with a default stores that default. /Name already holds an empty string, so its
        // default of x is not used.
        Assert.Equal(7, c.GetParam("/Extra", 7));
        Assert.Equal(7, c.GetParam("/Extra"));
        Assert.Equal("", c.GetParam("/Name", "x"));

        c.SetParam("/Skin/Melanin", 0.7f);
        // Gender is applied before hair even though it comes second in the XML, so the hair
        // resolves to m_hair1. Melanin back at 0 and /Extra gone show that the load replaces every
        // parameter.
        c.LoadFromResourcesFile("<Character><Parameters><Param name=\"/Hair/HairIndex\" value=\"1\" /><Param name=\"/Gender\" value=\"Male\" /></Parameters></Character>");
        Assert.Equal(AvatarGender.Male, c.GetParam("/Gender"));
        Assert.Equal("m_hair1", Part(c, "hair").asset.name);
        Assert.Equal(0f, c.GetParam("/Skin/Melanin"));
        Assert.Null(c.GetParam("/Extra"));
        Assert.Empty(Errors);
    }
}
