/*
 * Moves a camera between preset transforms and sets its MultiResolutionRender scale per preset,
 * ignoring switches closer than 0.3 s apart.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraPosSwitcher : MonoBehaviour {
    public Camera ControlCamera;
    public List<Transform> CameraPosList;

    public List<float> RenderScaleList;

    private int curCamIndex;
    private float lastTime;

    public float TranslationThreshold = 0.1f;
    public float RotationThreshold = 0.01f;

	// Use this for initialization
	void Start () {
	    			
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    /// <summary>
    /// A missing list or an out-of-range index gives scale 1.
    /// </summary>
    float GetScale(int index)
    {
        if (RenderScaleList == null)
            return 1.0f;
        if (index < 0 || index >= RenderScaleList.Count)
            return 1.0f;
        return RenderScaleList[index];
    }

    /// <summary>
    /// Ignores the current index and any call within 0.3 s of the last switch. curCamIndex starts
    /// at 0, so ToCamera(0) does nothing until another preset is chosen.
    /// </summary>
    public void ToCamera(int index)
    {
        if (index == curCamIndex)
            return;

        if (Time.time - lastTime < 0.3f)
            return;

        if (index < CameraPosList.Count && CameraPosList[index] != null)
        {
            ControlCamera.transform.position = CameraPosList[index].position;
            ControlCamera.transform.rotation = CameraPosList[index].rotation;
            curCamIndex = index;
            ControlCamera.GetComponent<MultiResolutionRender>().Scale = GetScale(index);
            lastTime = Time.time;
        }
    }

    public void ToNextCamera()
    {
        // Wraps around: with three presets, index 2 goes to 0.
        ToCamera((curCamIndex + 1) % CameraPosList.Count);
    }


    public int curCamIndexNum() {

        return curCamIndex;

    }


    public void SetLowerResolution() {


        // Windowed, 400×225 at 60 Hz refresh.
        Screen.SetResolution(400, 225, false, 60);


    }

}
