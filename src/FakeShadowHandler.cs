/*
 * Shows every listed shadow object while this component is enabled and hides them when it is
 * disabled.
 */
using UnityEngine;

public class FakeShadowHandler : MonoBehaviour
{
	public GameObject[] FakeShadows;

	void OnEnable()
	{
		foreach (var go in FakeShadows)
		{
			go.SetActive(true);
		}
	}

	void OnDisable()
	{
		foreach (var go in FakeShadows)
		{
			if (go != null)
				go.SetActive(false);
		}
	}
}
