/*
 * Keeps the four body-part toggles and the character-creation screen from showing together: any
 * change on a toggle hides that screen, and enabling this menu clears every toggle.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PartMenuContral : MonoBehaviour
{
	public Toggle faceSkin;
	public Toggle hairStyle;
	public Toggle underWear;
	public Toggle tattoo;
	public GameObject screen_charCreation;

	// Use this for initialization
	void Start () {
		// The listener runs on every value change, including when a toggle is switched off, not
		// only when one is selected.
		faceSkin.onValueChanged.AddListener (onToggleSelected);
		hairStyle.onValueChanged.AddListener (onToggleSelected);
		underWear.onValueChanged.AddListener (onToggleSelected);
		tattoo.onValueChanged.AddListener (onToggleSelected);
	}
	
	void OnEnable () {
		// On the first activation OnEnable runs before Start, so no listeners are attached yet. On
		// later activations, clearing a toggle that was on does call onToggleSelected.
		selectNone ();
	}

	public void selectNone(){
		faceSkin.isOn = false;
		hairStyle.isOn = false;
		underWear.isOn = false;
		tattoo.isOn = false;
	}

	void onToggleSelected(bool check)
	{
		screen_charCreation.SetActive (false);
	}

	void Update () {
	}
}
