using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Face-rig profile asset read by FaceCustomizer: a tree of effectors under RootEffector.
/// </summary>
public class FXLObject : ScriptableObject
{
	public FXLEffector RootEffector;
}

/// <summary>
/// One node of the profile. Type is "group" (with Controllers) or "bone" (driving BoneName).
/// RotOffset is in radians, as MathUtil.EulerToQuat takes it; PosOffset keeps Y and Z as the
/// profile stores them, and FaceCustomizer swaps them.
/// </summary>
public class FXLEffector : ScriptableObject
{
	public string Name;
	public string Type;
	public string BoneName;
	public string CoordsysBoneName;
	public Vector3 PosOffset;
	public Vector3 RotOffset;
	public List<FXLController> Controllers = new List<FXLController>();
}

[System.Serializable]
public class FXLController
{
	public FXLEffector Effector;
}
