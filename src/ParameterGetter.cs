/*
 * Reads one value from a ParameterCollector at ParamPath and forwards it through one of twelve
 * UnityEvents, cast to the type chosen in ValueType. Each value type has three events: one fires
 * once when the component is enabled, one fires every frame, and one fires only when Invoke is
 * called. The collector is initialized in OnEnable as well as in Start. Unity calls OnEnable
 * before Start, so without this the first read would come from a collector that has not been
 * initialized.
 */
using UnityEngine;
using UnityEngine.Events;

public class ParameterGetter : MonoBehaviour {
    [System.Serializable]
    public enum ParamValueType {
        Int,
        Float,
        Color,
        String,
    }

    public ParameterCollector ParamCollector;
    public ParameterCollector ParamCollector2;

    public GameObject webViewBg;
    
    /// <summary>
    /// Chooses both the cast and which group of events fires. The stored value must already be
    /// exactly this type, because unboxing an object to float, int, Color or string throws
    /// InvalidCastException; for example, a boxed int read as Float throws.
    /// </summary>
    public ParamValueType ValueType;
    public string ParamPath = string.Empty;

    #region Event Type Defines
    [System.Serializable]
    public class IntEvent : UnityEvent<int>
    {
    }

    [System.Serializable]
    public class FloatEvent : UnityEvent<float>
    {
    }

    [System.Serializable]
    public class ColorEvent : UnityEvent<Color>
    {
    }

    [System.Serializable]
    public class StringEvent : UnityEvent<string>
    {
    }
    #endregion

    public IntEvent IntOnEnable = new IntEvent();
    public IntEvent IntOnUpdate = new IntEvent();
    public IntEvent IntOnInvoke = new IntEvent();

    public FloatEvent FloatOnEnable = new FloatEvent();
    public FloatEvent FloatOnUpdate = new FloatEvent();
    public FloatEvent FloatOnInvoke = new FloatEvent();

    public ColorEvent ColorOnEnable = new ColorEvent();
    public ColorEvent ColorOnUpdate = new ColorEvent();
    public ColorEvent ColorOnInvoke = new ColorEvent();

    public StringEvent StringOnEnable = new StringEvent();
    public StringEvent StringOnUpdate = new StringEvent();
    public StringEvent StringOnInvoke = new StringEvent();

    void Start () {
        this.ParamCollector.Initialize();
    }

	void OnEnable() {
        this.ParamCollector.Initialize();

        object value = this.ParamCollector.GetParam(ParamPath);

        switch(ValueType) {
        case ParamValueType.Float: FloatOnEnable.Invoke((float)value); break;
        case ParamValueType.Int: IntOnEnable.Invoke((int)value); break;
        case ParamValueType.Color: ColorOnEnable.Invoke((Color)value); break;
        case ParamValueType.String: StringOnEnable.Invoke((string)value); break; 
        }
    }
	
	/// <summary>
	/// Pushes the current value every frame, so listeners on the OnUpdate events follow changes
	/// made through the collector without any other signal.
	/// </summary>
	void Update () {

        object value = this.ParamCollector.GetParam(ParamPath);

        switch (ValueType) {
        case ParamValueType.Float: FloatOnUpdate.Invoke((float)value); break;
        case ParamValueType.Int: IntOnUpdate.Invoke((int)value); break;
        case ParamValueType.Color: ColorOnUpdate.Invoke((Color)value); break;
        case ParamValueType.String: StringOnUpdate.Invoke((string)value); break;
        }
	}

    public void Invoke() {
        // This static field on UpdateTarget is set to 0 before the value is sent, so it already
        // reads 0 when the OnInvoke listeners run.
        UpdateTarget.update_webViewGg = 0; 

        object value = this.ParamCollector.GetParam(ParamPath);

        switch (ValueType) {
        case ParamValueType.Float: FloatOnInvoke.Invoke((float)value); break;
        case ParamValueType.Int: IntOnInvoke.Invoke((int)value); break;
        case ParamValueType.Color: ColorOnInvoke.Invoke((Color)value); break;
        case ParamValueType.String: StringOnInvoke.Invoke((string)value); break;
        }
    }
}
