/*
 * A component whose Start and Update hooks are both empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class AppActionsListener : MonoBehaviour {
	void Start () {
	}

	void Update () {
	}
}
