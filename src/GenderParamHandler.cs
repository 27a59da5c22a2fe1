/*
 * Keeps the male and female toggles in step with the stored "/Gender" parameter; choosing one
 * stores it and sets static flags on other classes.
 */
using UnityEngine;
using UnityEngine.UI;

public class GenderParamHandler : MonoBehaviour
{
	public ParameterCollector ParamCollector;

	public Toggle ToggleMale;
	public Toggle ToggleFemale;

	bool ignoreSet;

	void OnEnable()
	{
		ParamCollector.Initialize();
		var gender = (AvatarGender)(int)ParamCollector.GetParam("/Gender");
		// ignoreSet is true only while the toggles are synced here, so setter calls during the
		// sync skip SetParam but still set the flags.
		ignoreSet = true;
		ToggleMale.isOn = gender == AvatarGender.Male;
		ToggleFemale.isOn = gender == AvatarGender.Female;
		ignoreSet = false;
	}

	public void SetGenderMale(bool set)
	{
		if (set && !ignoreSet)
			ParamCollector.SetParam("/Gender", AvatarGender.Male);
		CurrentWhole.currentWhole = 0;
		ColorListControl.update = 1;

		Debug.Log("CurrentWhole.currentWhole   " + CurrentWhole.currentWhole);
		UpdateTarget.update_gender = 1;
	}

	public void SetGenderFemale(bool set)
	{
		if (set && !ignoreSet)
			ParamCollector.SetParam("/Gender", AvatarGender.Female);
		CurrentWhole.currentWhole = 1;
		ColorListControl.update = 1; 
		Debug.Log("CurrentWhole.currentWhole   " + CurrentWhole.currentWhole);
		UpdateTarget.update_gender = 1;
	}
}
