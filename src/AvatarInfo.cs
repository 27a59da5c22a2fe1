/*
 * Keeps the assembler's bookkeeping as index-aligned list pairs: a reference count per grafted
 * bone and a record per part name. No method here removes a count entry. Parts are re-sorted after
 * every add or remove into the order face, hair, hat, body, arm, wst, leg, then any other names.
 */
using System.Collections.Generic;
using UnityEngine;

public class AvatarInfo : ScriptableObject
{
    public List<GameObject> BoneRefCounts_Key = new List<GameObject>();
    public List<int> BoneRefCounts_Val = new List<int>();

    public List<string> AvatarParts_Key = new List<string>();
    public List<AvatarPartInfo> AvatarParts_Val = new List<AvatarPartInfo>();

    /// <summary>
    /// Known names sort by their position in PartOrderList and all come before unknown names, which
    /// compare with string.CompareTo. Example: hat comes before leg (2 &lt; 6), and leg before
    /// tail, as tail is unknown.
    /// </summary>
    class AvatarPartComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            if (x == y)
                return 0;
            int xi = System.Array.IndexOf(AvatarInfo.PartOrderList, x);
            int yi = System.Array.IndexOf(AvatarInfo.PartOrderList, y);
            if (xi == -1 && yi == -1)
                return x.CompareTo(y);

            if (xi == -1)
                return 1;
            else if (yi == -1)
                return -1;
            else if (xi < yi)
                return -1;
            else
                return 1;
        }
    }

    static string[] PartOrderList = new string[] { "face", "hair", "hat", "body", "arm", "wst", "leg" };

    public void IncreaseBoneRef(GameObject bone)
    {
        int index = BoneRefCounts_Key.IndexOf(bone);
        if (index == -1)
        {
            BoneRefCounts_Key.Add(bone);
            BoneRefCounts_Val.Add(1);
        }
        else
        {
            BoneRefCounts_Val[index]++;
        }
    }

    /// <summary>
    /// Returns true when the count reaches zero or the bone is not tracked. The entry is kept
    /// either way, so the caller must remove it.
    /// </summary>
    public bool DecreaseBoneRef(GameObject bone)
    {
        int index = BoneRefCounts_Key.IndexOf(bone);
        if (index == -1)
        {
            Debug.LogError("Reference count is already zero.");
            return true;
        }
        --BoneRefCounts_Val[index];
        if (BoneRefCounts_Val[index] == 0)
        {
            return true;
        }
        return false;
    }

    public bool ContainsBone(GameObject bone)
    {
        return !(BoneRefCounts_Key.IndexOf(bone) == -1);
    }

    public AvatarPartInfo GetPartIfExisting(string part)
    {
        int index = AvatarParts_Key.IndexOf(part);
        if (index == -1)
            return null;
        return AvatarParts_Val[index];
    }

    public bool ContainsPart(string part)
    {
        return AvatarParts_Key.Contains(part);
    }

    public bool RemovePart(string part)
    {
        int index = AvatarParts_Key.IndexOf(part);
        if (index == -1)
            return false;
        AvatarParts_Key.RemoveAt(index);
        AvatarParts_Val.RemoveAt(index);
        SortParts();
        return true;
    }

    /// <summary>
    /// Refuses a name already present and returns false, leaving the existing record.
    /// </summary>
    public bool AddPart(string part, AvatarPartInfo info)
    {
        int index = AvatarParts_Key.IndexOf(part);
        if (index != -1)
            return false;
        AvatarParts_Key.Add(part);
        AvatarParts_Val.Add(info);
        SortParts();
        return true;
    }

    public void SortParts()
    {
        string[] parts_key = AvatarParts_Key.ToArray();
        AvatarPartInfo[] parts_val = AvatarParts_Val.ToArray();
        // Sorting keys and values together keeps each record beside its name.
        System.Array.Sort(parts_key, parts_val, new AvatarPartComparer());

        AvatarParts_Key.Clear();
        AvatarParts_Key.AddRange(parts_key);
        AvatarParts_Val.Clear();
        AvatarParts_Val.AddRange(parts_val);
    }
}
