using UnityEngine;

public class Logo : MonoBehaviour {

	public GameObject logo;
	public float time = 1;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// After time runs out the logo is deactivated every frame.
		if (time > 0) {
			time -= Time.deltaTime;
		} else {
			logo.SetActive (false);
		}

	}
}
