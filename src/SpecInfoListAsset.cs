/*
 * Defines graphics quality presets as serializable data. A preset holds a shadow switch, near and
 * far resolution factors and a shading quality from 0 to 2, and it is tagged by a level from Low
 * to Custom. A ScriptableObject asset stores three fixed presets, a default and a list of named
 * presets with ids.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public enum SpecLevelEnum
{
    Low = 0,
    Medium = 1,
    High = 2,
    Custom = 3
}

[System.Serializable]
public class SpecInfo
{
    public bool EnableShadow = true;

    public float NearResolution = 0.5f;

    public float FarResolution = 1f;

    [Range(0, 2)]
    public int ShadingQuality = 2;
}

[System.Serializable]
public class SpecItem
{
    public string SpecName;

    public string SpecUniqueId;

    public SpecLevelEnum SpecLevel = SpecLevelEnum.Low;

    public SpecInfo Definition = null;
}

public class SpecInfoListAsset : ScriptableObject
{

    public SpecInfo LowSpec = null;

    public SpecInfo MediumSpec = null;

    public SpecInfo HighSpec = null;

    public SpecInfo Default = null;

    public List<SpecItem> SpecInfoList = null;

}
