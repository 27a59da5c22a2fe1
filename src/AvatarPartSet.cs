/*
 * Asset naming a set of parts worn together, with its icon.
 */
using UnityEngine;

public class AvatarPartSet : ScriptableObject
{
    public AvatarGender Gender;
    public string SetType;
    public Sprite Icon;
    public AvatarPart[] Parts;
}
