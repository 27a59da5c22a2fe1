/*
 * Lets one slider edit the face parameter of the selected toggle: toggle i maps to WeightPaths[i],
 * whose stored value under "/Face" is loaded into the slider, and slider moves are written back to
 * the ParameterCollector.
 */
using UnityEngine;
using UnityEngine.UI;

public class FaceWeightSwitcher : MonoBehaviour
{

	public FaceCustomizer Customizer;

	public ParameterCollector ParamCollector;

	public Slider WeightSlider;

	public Toggle[] WeightToggles;
	public string[] WeightPaths;

	int currentIndex = -1;

	// Use this for initialization
	void Start()
	{
		if (WeightSlider == null)
		{
			WeightSlider = gameObject.GetComponentInChildren<Slider>();
		}

		if (WeightSlider != null)
		{
			WeightSlider.onValueChanged.AddListener(OnWeightChanged);
		}
		else
		{
			Debug.LogError("No weight slider available");
		}

		if (ParamCollector == null)
		{
			ParamCollector = FindObjectOfType<ParameterCollector>();
		}

		for (int i = 0; i < WeightToggles.Length; i++)
		{
			var tog = WeightToggles[i];
			var ii = i;
			tog.onValueChanged.AddListener((val) => OnToggleChanged(val, ii));
		}
	}

	public void OnToggleChanged(bool val, int index)
	{
		var tog = WeightToggles[index];
		bool showSlider = false;
		if (val)
		{
			// currentIndex stays −1 while the slider value is assigned below, so the change event
			// that assignment raises is ignored by OnWeightChanged rather than written back.
			currentIndex = -1;
			string path = WeightPaths[index];
			if (!string.IsNullOrEmpty(path))
			{
				// The eye colour entry is selected but returns early, leaving slider visibility as
				// it was.
				if (path.Equals("/Eye/EyeColor"))
				{
					currentIndex = index;
					return;
				}

				// Chin weights are stored halved, so the slider shows them doubled.
				WeightSlider.value = (float)ParamCollector.GetParam("/Face" + path) * (path.Equals("/Other/ChinPos") || path.Equals("/Other/ChinHeight") ? 2 : 1);

				showSlider = true;
			}
			currentIndex = index;
		}
		// The slider shows only while a toggle in the group is on and the chosen path is
		// non-empty; turning a toggle off hides it.
		WeightSlider.gameObject.SetActive(tog.group != null && tog.group.AnyTogglesOn() && showSlider);
	}

	public void OnWeightChanged(float val)
	{
		if (currentIndex == -1)
			return;			//激活的开关上没有权值
		var weight = val;
		var path = WeightPaths[currentIndex];

		if (path.Equals("/Other/ChinPos") || path.Equals("/Other/ChinHeight"))
			weight /= 2;

		if (!string.IsNullOrEmpty(path) && ParamCollector != null)
		{
			ParamCollector.SetParam("/Face" + path, weight);
		}
	}
}
