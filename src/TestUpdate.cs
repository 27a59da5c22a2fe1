/*
 * Makes the ScrollSelector on the same object redo its item layout every frame by calling
 * UpdateItemLayout(true) from Update.
 */
using UnityEngine;

public class TestUpdate : MonoBehaviour {

	// Use this for initialization
	void Start () {
	 
	}
	
	// Update is called once per frame
	void Update () {
        var ss = this.GetComponent<ScrollSelector>();
        ss.UpdateItemLayout(true);
	}
}
