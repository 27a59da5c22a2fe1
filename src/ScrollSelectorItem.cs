/*
 * Shows Selected and hides Unselected, or the reverse, so exactly one of the two visuals is
 * active.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollSelectorItem : UIBehaviour 
{
	public GameObject Selected;
	public GameObject Unselected;

	public void SetEnabled (bool enabled) {
		Selected.SetActive(enabled);
		Unselected.SetActive(!enabled);
	}
}
