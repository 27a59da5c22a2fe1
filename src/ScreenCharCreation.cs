/*
 * Turns PartMenu back on whenever this screen is enabled, so returning to character creation
 * always shows the part menu again.
 */
using UnityEngine;

public class ScreenCharCreation : MonoBehaviour {
	public GameObject PartMenu;

	// Use this for initialization
	void Start () {
	
	}
	
	void OnEnable () {
		PartMenu.SetActive (true);
	}

	void Update () {
	
	}
}
