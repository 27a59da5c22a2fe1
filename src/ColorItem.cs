/*
 * A colour swatch that keeps its colour and tints the Unselected image to match whenever the
 * colour is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorItem : MonoBehaviour {
    public GameObject Selected;
    public GameObject Unselected;
    private Color _color;

    // Use this for initialization
    void Start () {
		
	}
	
    public Color color
    {
        get { return _color; }
        set {
            _color = value;
            Unselected.GetComponent<Image>().color = _color;
        }
    }
	// Update is called once per frame
	void Update () {
		
	}
}
