/*
 * Assets grouping selectable content per gender: named lists of single parts and typed lists of
 * part sets, which the selector searches by name.
 */
using UnityEngine;

//part type
public class AvatarPartList : ScriptableObject
{
    public AvatarGender Gender;
    public AvatarPartList_Part[] Parts;
    public AvatarPartList_Set[] Sets;
}

//cloth or else
public class AvatarPartList_Part : ScriptableObject
{
    public string PartName;

    public AvatarPart[] PartList;
}

//hat or else
public class AvatarPartList_Set : ScriptableObject
{
    public string SetType;

    public AvatarPartSet[] SetList;
}
