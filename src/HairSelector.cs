using UnityEngine;

public class HairSelector : MonoBehaviour {
	public GameObject temp;
	public GameObject target;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Once temp is inactive, target is activated every frame.
		if (!temp.activeSelf) {
			target.SetActive(true);
		}
	}
}
