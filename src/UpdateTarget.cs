/*
 * Static fields shared between components as change signals, for example update_gender read by
 * UpdateUnderwear and update_share set by TargetShare. Writers set a value and readers poll it;
 * the component's own methods are empty.
 */
using UnityEngine;
using System;

public class UpdateTarget : MonoBehaviour { 
    public static int update_gender = 0;
    public static int update_underwear = 0;
    public static String update_qq = string.Empty;
    public static int update_webViewGg = 0;
    public static int update_pictureIndex = 0;
    public static int update_share = 0;

    // Use this for initialization
	void Start () 
    {
        
	}
	
	// Update is called once per frame
	void Update () 
    {
        
	}   
}
