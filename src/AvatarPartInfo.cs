/*
 * Record of one part placed on an avatar and the objects built from it.
 */
using UnityEngine;

public class AvatarPartInfo : ScriptableObject
{
    public string part;
    public int HairSubType;

    public AvatarPart asset;
    public GameObject[] gameObjects;
    public SkinnedMeshRenderer[] renderers;
    public Material[][] materials;
}
