/*
 * Checks math and utility helpers: radian Euler, matrix and quaternion conversions; the QuatT
 * rotation-plus-translation type; depth-first transform search by name; colour strings; a
 * dictionary that round-trips through parallel lists; and a single shared instance. Vector results
 * go through Near, which accepts a distance under 0.001, because the conversions are floating
 * point.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class UtilityTests : SceneTest
{
    static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 1e-3f, actual.ToString());

    [Fact]
    public void MathUtilConvertsRadianEulersMatricesAndQuaternions()
    {
        // EulerToQuat takes radians: PI/2 about y equals Unity's 90 degree turn. Quaternion ==
        // compares with a small tolerance.
        Assert.True(Quaternion.Euler(0, 90, 0) == MathUtil.EulerToQuat(new Vector3(0, Mathf.PI / 2, 0)));
        var turned = Quaternion.Euler(30, 40, 50);
        // The matrix's translation (1,2,3) must not affect the extracted rotation. The half turn
        // is a second case checked on its own.
        Assert.True(turned == MathUtil.MatToQuat(Matrix4x4.TRS(new Vector3(1, 2, 3), turned, Vector3.one)));
        var halfTurn = Quaternion.Euler(0, 180, 0);
        Assert.True(halfTurn == MathUtil.MatToQuat(Matrix4x4.TRS(Vector3.zero, halfTurn, Vector3.one)));
        Near(new Vector3(0.1f, 0.2f, 0.3f), MathUtil.QuatToEuler(MathUtil.EulerToQuat(new Vector3(0.1f, 0.2f, 0.3f))));
        // At a pitch of PI/2, the x and z angles cannot be told apart. The expected result folds
        // them into z, 0.5 - 0.2 = 0.3, with x at 0.
        Near(new Vector3(0, Mathf.PI / 2, 0.3f), MathUtil.QuatToEuler(MathUtil.EulerToQuat(new Vector3(0.2f, Mathf.PI / 2, 0.5f))));
    }

    [Fact]
    public void QuatTRotatesThenTranslatesAndComposesRotatingByTheLeftFirst()
    {
        var p = QuatT.FromEulerAngles(new Vector3(0, 90, 0), new Vector3(1, 2, 3));
        var m = QuatT.FromMatrix(Matrix4x4.TRS(new Vector3(0, 0, 5), Quaternion.Euler(90, 0, 0), Vector3.one));
        var v = new Vector3(1, 0, 0);
        // Rotation comes before translation: (1,0,0) turned 90 degrees about y is (0,0,-1), and
        // adding (1,2,3) gives (1,2,2).
        Near(new Vector3(1, 2, 2), p * v);
        // Multiplying by a plain quaternion rotates by that quaternion first, then applies p.
        Near(p * (Quaternion.Euler(0, 0, 90) * v), (p * Quaternion.Euler(0, 0, 90)) * v);
        var composed = p * m;
        // p * m applies p first: its rotation is m.q * p.q, and it maps v as m(p(v)).
        Assert.True(m.q * p.q == composed.q);
        Near(m * (p * v), composed * v);
    }

    [Fact]
    public void QuatTInverseUndoesARotatedTranslation()
    {
        var p = QuatT.FromEulerAngles(new Vector3(0, 90, 0), new Vector3(1, 2, 3));
        var v = new Vector3(4, 5, 6);
        Near(v, (p * p.inverse) * v);
    }

    [Fact]
    public void FindTransformByNameSearchesDepthFirstAndMatchesCaseByDefault()
    {
        // Tree: Root > First > Bone, plus a second Bone directly under Root, added after First.
        var root = new GameObject("Root").transform;
        var first = Scene.Make("First", root).transform;
        var nested = Scene.Make("Bone", first).transform;
        Scene.Make("Bone", root);
        // Depth-first order reaches the Bone under First before its later sibling. The root itself
        // is never matched, and the default search is case-sensitive.
        Assert.Same(nested, TransformUtility.FindTransformByName(root, "Bone"));
        Assert.Same(first, TransformUtility.FindTransformByName(root, "First"));
        Assert.Null(TransformUtility.FindTransformByName(root, "bone"));
        Assert.Null(TransformUtility.FindTransformByName(root, "Root"));
    }

    [Fact]
    public void IgnoreCaseSearchFindsAGrandchild()
    {
        var root = new GameObject("Root").transform;
        var grandchild = Scene.Make("Brow_L", Scene.Make("Head", root).transform).transform;
        // Passing true as the third argument makes the match ignore case, here two levels down.
        Assert.Same(grandchild, TransformUtility.FindTransformByName(root, "BROW_l", true));
    }

    [Fact]
    public void ColorsBecomeHexAndDecimalStrings()
    {
        var color = new Color(1f, 0.5f, 0f);
        // Green 0.5 becomes 7F because 0.5 * 255 = 127.5 is taken as 127. The decimal string is
        // the same 24-bit value: 255*65536 + 127*256 = 16744192.
        Assert.Equal("FF7F00", ColorStringUtil.ColorToHexString(color));
        Assert.Equal("16744192", ColorStringUtil.ColorToDecString(color));
    }

    [Fact]
    public void SerializableDictionaryRoundTripsAndCutsUnevenListsToTheShorter()
    {
        var dictionary = new SerializableDictionary<string, int> { { "a", 1 }, { "b", 2 } };
        // OnBeforeSerialize copies the entries into key and value lists. After Clear, the
        // dictionary is rebuilt from those lists alone.
        dictionary.OnBeforeSerialize();
        dictionary.Clear();
        dictionary.OnAfterDeserialize();
        Assert.Equal(new Dictionary<string, int> { { "a", 1 }, { "b", 2 } }, dictionary);

        // Reads the private values list and makes it one shorter than the keys. The rebuild keeps
        // only the pairs both lists have, and it replaces the earlier contents instead of adding
        // to them.
        var values = (List<int>)dictionary.GetType().GetField("values", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dictionary);
        values.RemoveAt(1);
        dictionary.OnAfterDeserialize();
        Assert.Equal(new Dictionary<string, int> { { "a", 1 } }, dictionary);
    }

    [Fact]
    public void CustomSliderVauleHasOneSharedInstance()
    {
        Assert.Same(CustomSliderVaule.GetInstance(), CustomSliderVaule.GetInstance());
    }
}
