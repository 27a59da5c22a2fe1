/*
 * Caches the Android UnityPlayer class and its current activity at Start so setupAppList can call
 * a method on that activity.
 */
using UnityEngine;

public class Share : MonoBehaviour {
    AndroidJavaClass jc;
    AndroidJavaObject jo;

    void Start () {
        
        if (jc == null)
            jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        if (jo == null)
            jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
    }
	
	void Update () {}

    void setupAppList() {
        jo.Call("get", string.Empty);
    }
}
