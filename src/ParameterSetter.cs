/*
 * Writes values from UI events into a ParameterCollector at ParamPath. The SetValue overloads
 * store the value the event carries, while the conditional setters store a preset default only
 * when their bool argument is true.
 */
using UnityEngine;

public class ParameterSetter : MonoBehaviour {
    public ParameterCollector ParamCollector;
    public int DefaultInt = 0;
    public float DefaultFloat = 0.0f;
    public Color DefaultColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public string DefaultString = string.Empty;
    public string ParamPath = string.Empty;

    // int
    public void SetValue(int index) {
        ParamCollector.SetParam(ParamPath, index);
    }

    // float
    public void SetValue(float weight) {
        ParamCollector.SetParam(ParamPath, weight);
    }

    // Color
    public void SetValue(Color color) {
        ParamCollector.SetParam(ParamPath, color);
    }

    // string
    public void SetValue(string str) {
        ParamCollector.SetParam(ParamPath, str);
    }

    // int
    public void SetIntConditional(bool set) {
        // On a bool event such as a Toggle's value change, switching on writes DefaultInt and
        // switching off leaves the stored value unchanged. The float, Color and string variants
        // below follow the same rule.
        if (set) ParamCollector.SetParam(ParamPath, DefaultInt);
    }

    // float
    public void SetFloatConditional(bool set) {
        if (set) ParamCollector.SetParam(ParamPath, DefaultFloat);
    }

    // Color
    public void SetColorConditional(bool set) {
        if (set) ParamCollector.SetParam(ParamPath, DefaultColor);
    }

    // string
    public void SetStringConditional(bool set) {
        if (set) ParamCollector.SetParam(ParamPath, DefaultString);
    }
}
