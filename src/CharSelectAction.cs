/*
 * Selects a scroll item by a number read from this object's own name.
 */
using UnityEngine;

public class CharSelectAction : MonoBehaviour {
	public ScrollSelector ss;
	public GameObject show;
	public GameObject show_not;
	public char[] temp;
	public static int currentIndex;
	public CharacterParamLoader cpl;
	// Use this for initialization
	void Start () {
	
	}
	

	public void showTarget(){
		Debug.Log (gameObject.transform.name+"  name");

		// The name is split on the characters in temp and the third piece is parsed. With temp
		// holding '_', Item_x_3 selects 3; fewer pieces or a non-number throws.
		string[] names = gameObject.transform.name.Split (temp);

		currentIndex	= int.Parse (names [2]);
		ss.SelectIndex (int.Parse(names[2]),true);
	}


	// Update is called once per frame
	void Update () {
	
	}
}
