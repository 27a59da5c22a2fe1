using UnityEngine;

public class EditScreenTwo : MonoBehaviour {
	public GameObject PartMenu;

	// Use this for initialization
	void Start () {
	
	}

	/// <summary>
	/// The part menu is shown each time this screen is enabled, not only the first time.
	/// </summary>
	void OnEnable ()
	{
		PartMenu.SetActive (true);
	}

	// Update is called once per frame
	void Update () {
	
	}
}
