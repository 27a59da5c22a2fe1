/*
 * Checks how FaceCustomizer turns a weight set under a path into movement and rotation of the
 * Brow_L bone on the male avatar of the built scene. MaleFace builds the scene, keeps Brow_L in
 * the brow field, and can point a nested effector at a coordinate bone while turning the bone 90
 * degrees about z. Each test sets weights, runs a frame so the pose is applied, and then compares
 * the bone's local position and rotation.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class FaceCustomizerTests : SceneTest
{
    /// <summary>
    /// The weight path is given without the /Face prefix that the collector uses.
    /// </summary>
    const string Path = "/Brow/mei_nei_shangxia";
    Transform brow;

    FaceCustomizer MaleFace(string coordsysBoneName = null)
    {
        var scene = Build();
        var face = scene.Collector.MaleCustomizer;
        brow = TransformUtility.FindTransformByName(scene.Male.transform, "Brow_L");
        if (coordsysBoneName != null)
        {
            // This follows the first controller at each of three levels below the root effector.
            face.FXLProfile.RootEffector.Controllers[0].Effector.Controllers[0].Effector.Controllers[0].Effector.CoordsysBoneName = coordsysBoneName;
            brow.localRotation = Quaternion.Euler(0, 0, 90);
        }
        scene.Collector.SetParam("/Gender", AvatarGender.Male);
        return face;
    }

    /// <summary>
    /// Uses a tolerance of 1e-5 and prints the actual vector when the check fails.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-5f, actual.ToString());

    [Fact]
    public void WeightMovesAndTurnsTheBoneTheProfileNames()
    {
        var face = MaleFace();
        face.SetWeight(Path, 1f);
        Host.Frame();
        Assert.Equal(1f, face.GetWeight(Path));
        // A weight of 1 must lift the bone 0.01 along local y and turn it 0.2 radians about z.
        Near(new Vector3(0, 0.01f, 0), brow.localPosition);
        Assert.True(Quaternion.Euler(0, 0, 0.2f * Mathf.Rad2Deg) == brow.localRotation);
        Assert.Empty(Errors);
    }

    [Fact]
    public void PathWithNoEffectorLogsAndChangesNothing()
    {
        var face = MaleFace();
        var logs = new List<string>();
        Application.LogCallback log = (condition, stack, type) => logs.Add(condition);
        // Only the SetWeight call is captured. Because Errors is still empty afterwards, the
        // message is logged below error level.
        Application.logMessageReceived += log;
        face.SetWeight("/Brow/missing", 1f);
        Application.logMessageReceived -= log;
        Host.Frame();
        Assert.Contains("Cannot found effector by path \"/Brow/missing\"", logs);
        Assert.Equal(0f, face.GetWeight("/Brow/missing"));
        Assert.Equal(Vector3.zero, brow.localPosition);
        Assert.True(Quaternion.identity == brow.localRotation);
        Assert.Empty(Errors);
    }

    [Fact]
    public void NegativeWeightTurnsBackAndGroupWeightsMultiplyDownTheTree()
    {
        var face = MaleFace();
        // A weight of -1 mirrors both the offset and the turn.
        face.SetWeight(Path, -1f);
        Host.Frame();
        Near(new Vector3(0, -0.01f, 0), brow.localPosition);
        Assert.True(Quaternion.Euler(0, 0, -0.2f * Mathf.Rad2Deg) == brow.localRotation);

        face.SetWeight(Path, 1f);
        // The group weight 0.5 multiplies the child weight 1, so the lift drops from 0.01 to
        // 0.005.
        face.SetWeight("/Brow", 0.5f);
        Host.Frame();
        Near(new Vector3(0, 0.005f, 0), brow.localPosition);
    }

    /// <summary>An empty controller slot must not throw while the tree is built, nor a missing bone with a coordinate bone on every update.</summary>
    [Fact]
    public void EmptyControllerSlotAndMissingBoneLeaveTheFaceWorking()
    {
        var scene = Build();
        var profile = Scene.Profile();
        var group = profile.RootEffector.Controllers[0].Effector;
        // Inserting the empty controller first moves the brow group to index 1, which is why the
        // next lines use Controllers[1].
        group.Controllers.Insert(0, new FXLController());
        var missing = ScriptableObject.CreateInstance<FXLEffector>();
        missing.Name = "Gone_Up";
        missing.Type = "bone";
        missing.BoneName = "Gone";
        missing.CoordsysBoneName = "$root";
        group.Controllers[1].Effector.Controllers.Add(new FXLController { Effector = missing });
        // The female customizer is replaced by a fresh one that uses the edited profile, and the
        // collector is pointed at it.
        Object.DestroyImmediate(scene.Female.GetComponent<FaceCustomizer>());
        var face = scene.Collector.FemaleCustomizer = scene.Female.gameObject.AddComponent<FaceCustomizer>();
        face.FXLProfile = profile;
        // After a full reset the brow weight must read 0 under its /Face path, even with the empty
        // slot and the missing bone in the tree.
        scene.Collector.ResetParams(true);
        Assert.Equal(0f, scene.Collector.GetParam("/Face" + Path));
        scene.Collector.SetParam("/Gender", AvatarGender.Female);

        face.SetWeight(Path, 1f);
        Host.Frame();
        Near(new Vector3(0, 0.01f, 0), TransformUtility.FindTransformByName(scene.Female.transform, "Brow_L").localPosition);
        Assert.Empty(Errors);
    }

    [Fact]
    public void RootCoordsysMovesTheBoneAlongTheRootAxesThoughTheBoneIsTurned()
    {
        // Brow_L is turned 90 degrees about z, yet the lift still lands on local y, matching the
        // unturned case.
        var face = MaleFace("$root");
        face.SetWeight(Path, 1f);
        Host.Frame();
        Near(new Vector3(0, 0.01f, 0), brow.localPosition);
    }
}
