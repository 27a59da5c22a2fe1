using UnityEngine;

/// <summary>
/// Reads a Color parameter from the shared ParameterCollector at ParamPath and raises an event with
/// it. This happens once on enable, once every frame and whenever Invoke is called.
/// </summary>
public class ColorParameterGetter : MonoBehaviour
{
    public ParameterCollector ParamCollector;
    public string ParamPath = string.Empty;

    [SerializeField]
    DALRAZO.ColorPicker.ColorPickerEvent m_onEnabled = new DALRAZO.ColorPicker.ColorPickerEvent();

    [SerializeField]
    DALRAZO.ColorPicker.ColorPickerEvent m_onUpdate = new DALRAZO.ColorPicker.ColorPickerEvent();

    [SerializeField]
    DALRAZO.ColorPicker.ColorPickerEvent m_onInvoke = new DALRAZO.ColorPicker.ColorPickerEvent();

    public DALRAZO.ColorPicker.ColorPickerEvent OnEnabled
    {
        get { return m_onEnabled; }
        set { m_onEnabled = value; }
    }

    public DALRAZO.ColorPicker.ColorPickerEvent OnUpdate
    {
        get { return m_onUpdate; }
        set { m_onUpdate = value; }
    }

    public DALRAZO.ColorPicker.ColorPickerEvent OnInvoke
    {
        get { return m_onInvoke; }
        set { m_onInvoke = value; }
    }

    void Start()
    {
        ParamCollector.Initialize();
    }

    void OnEnable()
    {
        ParamCollector.Initialize();
        System.Object obj = ParamCollector.GetParam(ParamPath);
        // The stored value must be a boxed Color. Unboxing another type throws
        // InvalidCastException, and unboxing null throws NullReferenceException.
        this.m_onEnabled.Invoke((Color)obj);
    }

    void Update()
    {
        System.Object obj = ParamCollector.GetParam(ParamPath);
        // Fires every frame, so listeners follow changes to the stored colour without needing a
        // separate signal.
        this.m_onUpdate.Invoke((Color)obj);
    }

    public void Invoke()
    {
        System.Object obj = ParamCollector.GetParam(ParamPath);
        this.m_onInvoke.Invoke((Color)obj);
    }
}
