/*
 * Serializable avatar gender used by tattoos and tattoo lists: Male is 0, Female 1 and Unknown 2.
 */
using System;
using UnityEngine;

[System.Serializable]
public enum AvatarGender
{
    Male = 0,
    Female = 1,
    Unknown = 2
}
