/*
 * Part asset: prefab, icons, part name, helmet type and per-helmet hair prefabs.
 */
using UnityEngine;

public class AvatarPart : ScriptableObject
{
    public AvatarGender Gender;

    public GameObject Prefab;
    public Sprite Icon;
    public Sprite Icon_Unselected;

    public string Part;
    public int HelmetType;
    public bool HairDisableShadow;
    public GameObject[] HairPrefabs;
}
