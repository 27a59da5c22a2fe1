/*
 * Exercises AvatarAssembler on the male avatar of a freshly built scene. It covers putting parts
 * on and taking them off, reference counts on appended bones and their destruction, hair that
 * follows a hat's helmet type, default parts, part ordering and shadow switching. Every test calls
 * Setup first. Parts come either from the scene's male part lists, by list and index, or from
 * prefabs built on the spot with named bones. Most tests end by checking that nothing was logged
 * to Errors.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AvatarAssemblyTests : SceneTest
{
    Scene scene;
    AvatarAssembler avatar;

    void Setup()
    {
        scene = Build();
        avatar = scene.Male;
        // showDetailShadow is static, and receiveShadowsOnNear(false) leaves it false, so it is
        // set back to true for each test.
        AvatarAssembler.showDetailShadow = true;
    }

    /// <summary>
    /// Going by what the tests assert, list 0 gives the face, list 1 the hair and list 2 the inner
    /// part.
    /// </summary>
    AvatarPart PartOf(int list, int index = 0) => scene.MaleParts.Parts[list].PartList[index];

    AvatarPart Hat(int helmetType, string part = "hat")
    {
        // Builds a prefab with one bone named Hat_ plus the part name, and wraps it as a male part
        // with that name, so "acc" and "body" reuse it for other slots.
        var hat = scene.Part(AvatarGender.Male, part, scene.Prefab(part, new[] { "DALRAZO/MHFSkin_G" }, "Hat_" + part));
        hat.HelmetType = helmetType;
        return hat;
    }

    Transform Bone(string name) => TransformUtility.FindTransformByName(avatar.transform, name);

    /// <summary>
    /// The first renderer's name tells which hair variant is in place, for example m_hair0_mesh or
    /// m_hair0_hat_mesh.
    /// </summary>
    string WornHair() => avatar.avatarInfo.GetPartIfExisting("hair").renderers[0].name;

    [Fact]
    public void PartsGoOnAndOffWithAppendedBonesCountedAndDestroyedAtZero()
    {
        Setup();
        var head = Bone("Head");
        avatar.SetAvatarPart(PartOf(0));
        var hair = avatar.SetAvatarPart(PartOf(1));
        var hairBone = Bone("Hair");

        // Hair is not on the avatar's skeleton, so it is appended under the avatar's own Head, and
        // the renderer's bones are remapped onto the avatar's transforms.
        Assert.Same(head, hairBone.parent);
        Assert.Equal(new[] { head, hairBone, Bone("Hair_L"), Bone("Hair_R") }, hair.renderers[0].bones);
        // Head already belonged to the avatar, so it gets no count; the appended Hair starts at 1.
        Assert.False(avatar.avatarInfo.ContainsBone(head.gameObject));
        Assert.Equal(1, avatar.avatarInfo.BoneRefCounts_Val[avatar.avatarInfo.BoneRefCounts_Key.IndexOf(hairBone.gameObject)]);

        // Removing the only wearer drops Hair's count from 1 to 0, which destroys the bone and the
        // part's instance while Head stays.
        Assert.True(avatar.RemoveAvatarPart("hair"));
        Assert.Null(Bone("Hair"));
        Assert.True(hairBone == null && hair.gameObjects[0] == null);
        Assert.Empty(avatar.avatarInfo.BoneRefCounts_Key);
        Assert.NotNull(Bone("Head"));
        Assert.Equal(new[] { "face" }, avatar.avatarInfo.AvatarParts_Key);
        // A second removal of a slot that is no longer worn returns false.
        Assert.False(avatar.RemoveAvatarPart("hair"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void ChildLoopCountsTheFirstChildOfAnAppendedBone()
    {
        Setup();
        avatar.SetAvatarPart(PartOf(1));
        // Bones below the appended Hair are counted as well, not only Hair itself.
        Assert.True(avatar.avatarInfo.ContainsBone(Bone("Hair_L").gameObject));
        Assert.True(avatar.avatarInfo.ContainsBone(Bone("Hair_R").gameObject));
    }

    /// <summary>
    /// Looks up a bone's count by its position in the parallel key and value lists.
    /// </summary>
    int Count(string bone) => avatar.avatarInfo.BoneRefCounts_Val[avatar.avatarInfo.BoneRefCounts_Key.IndexOf(Bone(bone).gameObject)];

    [Fact]
    public void BoneCountsKeepABoneThatAnotherWornPartUses()
    {
        Setup();
        var arm = scene.Part(AvatarGender.Male, "arm", scene.Prefab("arm", new[] { "DALRAZO/MHFSkin_G" }, "Shared", "OnlyA"));
        var legPrefab = scene.Prefab("leg", new[] { "DALRAZO/MHFSkin_G" }, "Shared", "OnlyB");
        // A copy of the leg mesh gives the leg two renderers that both use Shared.
        Object.Instantiate(legPrefab.transform.Find("leg_mesh").gameObject).transform.parent = legPrefab.transform;
        avatar.SetAvatarPart(arm);
        avatar.SetAvatarPart(scene.Part(AvatarGender.Male, "leg", legPrefab));
        // Shared is 2 (arm 1 plus leg 1) even though the leg has two renderers, so the count is
        // kept per worn part, not per renderer.
        Assert.Equal(new[] { 2, 1, 1 }, new[] { Count("Shared"), Count("OnlyA"), Count("OnlyB") });

        // Taking off the leg takes Shared from 2 to 1 and OnlyB from 1 to 0, so only OnlyB is
        // destroyed.
        avatar.RemoveAvatarPart("leg");
        Assert.Null(Bone("OnlyB"));
        Assert.Equal(new[] { 1, 1 }, new[] { Count("Shared"), Count("OnlyA") });
        avatar.RemoveAvatarPart("arm");
        Assert.Null(Bone("Shared"));
        Assert.Empty(avatar.avatarInfo.BoneRefCounts_Key);
        Assert.Empty(Errors);
    }

    /// <summary>A bone whose ancestors are not on the avatar must not throw: it is left null in the renderer, and removal skips it.</summary>
    [Fact]
    public void BoneWithNoPlacedAncestorIsLeftOutAndThePartStillComesOff()
    {
        Setup();
        var prefab = scene.Prefab("loose", new[] { "DALRAZO/MHFSkin_G" }, "Hair");
        var smr = prefab.transform.Find("loose_mesh").GetComponent<SkinnedMeshRenderer>();
        // Loose hangs off the prefab root and not off any bone the avatar has.
        smr.bones = smr.bones.Concat(new[] { Scene.Make("Loose", prefab.transform).transform }).ToArray();
        var info = avatar.SetAvatarPart(scene.Part(AvatarGender.Male, "loose", prefab));
        // The unmatched bone stays null in its original third slot.
        Assert.Equal(new[] { Bone("Head"), Bone("Hair"), null }, info.renderers[0].bones);
        Assert.True(avatar.RemoveAvatarPart("loose"));
        Assert.Null(Bone("Hair"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void HairFollowsTheHatsHelmetType()
    {
        Setup();
        avatar.SetAvatarPart(PartOf(1));
        // Helmet type 1 swaps the worn hair for its hat variant and records 1 as HairSubType.
        avatar.SetAvatarPart(Hat(1));
        Assert.Equal("m_hair0_hat_mesh", WornHair());
        Assert.Equal(1, avatar.avatarInfo.GetPartIfExisting("hair").HairSubType);

        // Without the hat the hair returns to variant 0, each hair bone is listed once and the
        // Hat_hat bone is gone.
        avatar.RemoveAvatarPart("hat");
        Assert.Equal("m_hair0_mesh", WornHair());
        Assert.Equal(new[] { "Hair", "Hair_L", "Hair_R" }, avatar.avatarInfo.BoneRefCounts_Key.Select(b => b.name));
        Assert.Empty(Errors);
    }

    /// <summary>A hat type beyond HairPrefabs must not rebuild the hair again and again until the stack overflows.</summary>
    [Fact]
    public void HelmetTypeBeyondHairPrefabsGivesHairVariantZero()
    {
        Setup();
        // The hat goes on first, so the hair put on after it is the one that has to cope with type
        // 5.
        avatar.SetAvatarPart(Hat(5));
        avatar.SetAvatarPart(PartOf(1));
        Assert.Equal("m_hair0_mesh", WornHair());
        Assert.Empty(Errors);
    }

    [Fact]
    public void ApplyDefaultAvatarRemovesPartsWithoutDefaultAndSetsTheDefaults()
    {
        Setup();
        avatar.SetAvatarPart(PartOf(2));
        // The null entry is skipped, and PartOf(1, 1) is the second hair, which is why m_hair1 is
        // expected.
        avatar.DefaultAvatarParts.AddRange(new[] { PartOf(0), null, PartOf(1, 1) });
        avatar.ApplyDefaultAvatar();
        // Inner has no default, so it is removed; face and hair are set from the list.
        Assert.Equal(new[] { "face", "hair" }, avatar.avatarInfo.AvatarParts_Key);
        Assert.Equal("m_hair1_mesh", WornHair());
        Assert.Null(avatar.transform.Find("m_inner0_mesh"));
        Assert.Empty(Errors);
    }

    [Fact]
    public void PartsAreOrderedByPartOrderListThenUnlistedByName()
    {
        Setup();
        // Put on in the order inner, acc, hat, face, body.
        foreach (var part in new[] { PartOf(2), Hat(0, "acc"), Hat(0), PartOf(0), Hat(0, "body") })
            avatar.SetAvatarPart(part);
        var info = avatar.avatarInfo;
        // Face, hat and body follow the part order list; acc and inner are not in it, so they come
        // after, sorted by name.
        Assert.Equal(new[] { "face", "hat", "body", "acc", "inner" }, info.AvatarParts_Key);
        // The values are kept in the same order as the keys.
        Assert.Equal(info.AvatarParts_Key, info.AvatarParts_Val.Select(v => v.part));
    }

    [Fact]
    public void ReceiveShadowsOnNearReachesBodyFaceAndHairRenderers()
    {
        Setup();
        // Face, hair, the first part of the first set, and inner.
        var parts = new[] { PartOf(0), PartOf(1), scene.MaleParts.Sets[0].SetList[0].Parts[0], PartOf(2) };
        var infos = parts.Select(avatar.SetAvatarPart).ToArray();
        avatar.receiveShadowsOnNear(false);
        // Only inner keeps receiving shadows; the other three renderers are switched off.
        Assert.Equal(new[] { false, false, false, true }, infos.Select(i => i.renderers[0].receiveShadows));
        Assert.False(AvatarAssembler.showDetailShadow);
        // The static flag now reads false, so hair put on later also starts without shadows.
        Assert.False(avatar.SetAvatarPart(PartOf(1, 1)).renderers[0].receiveShadows);
    }
}
