/*
 * Depth-first search of a transform's descendants for a GameObject name, returning the first match
 * or null; the two-argument overload passes ignoreCase as false.
 */
using UnityEngine;

public class TransformUtility  
{

    /// <param name="root">将在此节点下遍历</param>
    /// <param name="name">待查找的节点名称</param>
    static public Transform FindTransformByName(Transform root, string name, bool ignoreCase)
    {
        // The search name is lowercased once and each child name is lowercased per comparison.
        if(ignoreCase)
        {
            name = name.ToLower();
        }
        // A child is checked before its own subtree, and the whole subtree before later siblings,
        // so the first match in that order wins.
        for (int i = 0; i < root.childCount; i++)
        {
            var child = root.GetChild(i);
            string compareName = ignoreCase ? child.gameObject.name.ToLower() : child.gameObject.name;

            if (compareName == name)
            {
                return child;

            }
            var t = FindTransformByName(child, name, ignoreCase);
            if (t != null)
            {
                return t;
            }
        }
        return null; 
    }

    static public Transform FindTransformByName(Transform root, string name)
    {
        return FindTransformByName(root, name, false);
    }
}
