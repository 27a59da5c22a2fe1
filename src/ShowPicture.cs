/*
 * Switches between obj[0] and obj[1], keeping exactly one of them active; obj needs at least two
 * entries.
 */
using UnityEngine;

public class ShowPicture : MonoBehaviour 
{
	public GameObject[] obj;

	private int index;

	private int index_current;

	public float time = 0.5f;

	public float time2 = 0.5f;
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// time sets the first interval and is reset to time2 at each switch. With both at 0.5,
		// obj[0] shows for the first 0.5 s, then obj[1] for 0.5 s, and so on.
		if(time > 0)
		{
			time -= Time.deltaTime;

		} else 
		{

			if(index_current == 0)
			{
				index = 1;
				index_current = 1;
			} else 
			{
				index = 0;
				index_current = 0;

			}

			time = time2;
		}

		if(index == 0)
		{
			obj[0].SetActive(true);
			obj[1].SetActive(false);

		} else 
		{
			obj[1].SetActive(true);
			obj[0].SetActive(false);
		}
	
	}
}
