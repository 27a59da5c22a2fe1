/*
 * Stores min/max ranges keyed by parameter path. One shared CustomSliderVaule is created on the
 * first GetInstance call and returned on every later call, and its constructor seeds one range
 * from 0 to 1.
 */
using System.Collections.Generic;
using UnityEngine;

public struct SSliderVaule
{
	public float min;
	public float max;

	public SSliderVaule(float p1,float p2)
	{
		min = p1;
		max = p2;
	}
}

public class CustomSliderVaule {

	Dictionary<string,SSliderVaule> myDictionary =new Dictionary<string,SSliderVaule>();
	private static  CustomSliderVaule uniqueInstance;

	public  CustomSliderVaule()
	{
		myDictionary.Add("/Eye/EyeballSize",new SSliderVaule(0f,1f));
	}

	public static CustomSliderVaule GetInstance()
	{
		if (uniqueInstance==null) {
			uniqueInstance = new CustomSliderVaule();
		}

		return uniqueInstance;
	}
}
