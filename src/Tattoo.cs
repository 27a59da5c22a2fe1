/*
 * Asset types for tattoos. Each Tattoo holds a gender, selected and unselected icons, and diffuse
 * and bump-spec textures, and a TattooList groups Tattoo assets under a gender.
 */
using UnityEngine;

public class Tattoo : ScriptableObject
{
    public AvatarGender Gender = AvatarGender.Male;
    public Sprite Icon = null;
    public Sprite Icon_Unselected = null;
    
    public Texture2D Diffuse = null;
    public Texture2D BumpSpec = null;
}

public class TattooList : ScriptableObject
{
    public AvatarGender Gender = AvatarGender.Male;

    [Space(6)]
    public Tattoo[] Tattoos = null;
}
