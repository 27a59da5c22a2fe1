/*
 * Share button handler: share() publishes this component's target through the static
 * UpdateTarget.update_share, logs it and calls em.CloseShare().
 */
using UnityEngine;
using UnityEngine.UI;

public class TargetShare : MonoBehaviour {

    public int target; 
    public ExtendManager em;

	// Use this for initialization
	void Start () {
	 
	}
	
	// Update is called once per frame
	void Update () {
	 
	}

    public void share()
    {
        UpdateTarget.update_share = target;
        Debug.Log(UpdateTarget.update_share + "\tUpdateTarget.update_share");
        em.CloseShare();
    }
}
