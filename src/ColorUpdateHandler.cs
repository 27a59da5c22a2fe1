/*
 * Loads a color parameter into the picker at start and writes later picker updates back under
 * paramPath.
 */
using UnityEngine;
using DALRAZO;
public class ColorUpdateHandler : MonoBehaviour
{
    
	[Space(6)]
	public string paramPath = string.Empty;
	public ParameterCollector ParamCollector;
	public ColorPicker colorPicker;
	private bool ignoreColorChange;
    
	private void Start()
	{
        
		ParamCollector.Initialize();
        
		Color color =(Color)ParamCollector.GetParam(paramPath);
        
		// The flag brackets the assignment so that, if setting SelectedColor calls OnColorUpdated
		// at once, the value just read is not written straight back.
		ignoreColorChange = true;
		colorPicker.SelectedColor = color;
		ignoreColorChange = false;
	}
    
	public void OnColorUpdated(Color color)
	{
		if (ignoreColorChange)
			return;
        
		ParamCollector.SetParam(paramPath, color);
	}
}
