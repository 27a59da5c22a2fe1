using UnityEngine;

/// <summary>
/// Holds a camera and the horizontal plane size used when placing a background.
/// </summary>
public class AddBackground : MonoBehaviour
{

	public Camera cam;

	//横向平面在unity中的大小，可以按照实际的平面的长度测量后设置
	public float lUnityPlaneSize = 10;



	void Awake()
	{
	}

	// Use this for initialization
	void Start()
	{


	}

	// Update is called once per frame
	void Update()
	{
	}


}
