/*
 * Publishes in currentWhole whether whole[0] is active (0) or not (1). The first frame whole[0] is
 * inactive, open latches and action is cleared, so whole[1] is restarted once.
 */
using UnityEngine;

public class CurrentWhole : MonoBehaviour {
	public static string currentColor="Male";
	public static int currentWhole;
	public GameObject[] whole;
	private int open;
	private int action;
	// Use this for initialization
	void Start () {
		action = 1;
	}
	
	// Update is called once per frame
	void Update () {
		if(whole[0].activeSelf)
			currentWhole = 0;
		else{
			currentWhole = 1;
			open = 1;
		}
		if(open==1 && action ==1){
			UpdateTarget();
			action =0;
		}
	}
	void UpdateTarget(){
		
		// Turning it off and on runs OnDisable then OnEnable on its components.
		whole[1].SetActive(false);
		
		whole[1].SetActive(true);
		
	}



}
