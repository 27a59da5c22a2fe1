using UnityEngine;

public class Hider : MonoBehaviour {

	public GameObject[] Masters;
	public GameObject[] Slaves;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Slaves are active while any master is active, and inactive when Masters is empty.
		bool active = false;
		foreach (var obj in Masters)
		{
			if(obj.activeSelf)
			{
				active = true;
				break;
			}
		}
		foreach (var obj in Slaves)
		{
			obj.SetActive(active);
		}
	}
}
