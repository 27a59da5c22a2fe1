/*
 * Sets up the underwear picker. Start stores underwear index 0 in the ParameterCollector, clones
 * ItemTemplate twice into the ScrollSelector and refreshes it. Update switches the color picker
 * and the scroll selector back on whenever they are found hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SwitchShow : MonoBehaviour {
	public ParameterCollector ParamCollector;

	public ScrollSelector Scroll;
	public ScrollSelectorItem ItemTemplate;

	public GameObject ColorPicker;
	public GameObject ScrollSelector;

	// Use this for initialization
	void Start () {
		// have item 2 index beginning at 0;
		ParamCollector.SetParam ("/Underwear/UnderwearIndex",0);
		Transform itemParent = ItemTemplate.transform.parent;
		// Makes two entries named after the template with suffixes 0 and 1 under the template's
		// parent; the template itself is not added to the list.
		for(int index = 0; index < 2; index++)
		{
			GameObject itemInstance = UnityEngine.Object.Instantiate(ItemTemplate.gameObject);
			itemInstance.name = ItemTemplate.gameObject.name + index.ToString();
			(itemInstance.transform as RectTransform).SetParent(itemParent);
			
			ScrollSelectorItem item = itemInstance.GetComponent<ScrollSelectorItem>();
			
			item.gameObject.SetActive(true);
			Scroll.Items.Add(itemInstance.GetComponent<ScrollSelectorItem>());   
		}
		// Refreshes the selector once both entries are in its list.
		Scroll.UpdateItems();
	}

	// Update is called once per frame
	void Update () {
		if (ColorPicker.activeSelf == false) {
			ColorPicker.SetActive (true);		
		}
		
		if (ScrollSelector.activeSelf == false) {
			ScrollSelector.SetActive (true);		
		}

	}
}
