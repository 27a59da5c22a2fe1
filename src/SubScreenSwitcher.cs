/*
 * Shows each sub-screen only while its tab is on. Start routes every toggle's change event to
 * OnToggleChanged, which sets each SubScreens[i] active to match Toggles[i].isOn.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SubScreenSwitcher : MonoBehaviour
{
    public GameObject[] SubScreens = null;

    public Toggle[] Toggles = null;

	// Use this for initialization
	void Start ()
    {
        foreach (var tg in Toggles)
        {
            tg.onValueChanged.AddListener((bool val) =>
            {
                OnToggleChanged();
            }
            );
        }
        
	}

    public void OnToggleChanged()
    {
        // Pairs screens and toggles by index, so SubScreens needs at least as many entries as
        // Toggles; screens that already match are left alone.
        for (int i = 0; i < Toggles.Length; i++)
        {
            if (Toggles[i].isOn != SubScreens[i].activeSelf)
            {
                SubScreens[i].SetActive(Toggles[i].isOn);
            }
        }
    }
	
}
