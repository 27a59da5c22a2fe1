/*
 * Keeps one color in two forms, RGB in m_selectedColor and HSV in three floats, and keeps both in
 * step with three sliders, a preview graphic and three gradient materials. Start wires the slider
 * callbacks. Each callback rebuilds the RGB color from the HSV floats, updates the preview, passes
 * the changed channel to the other gradients' shaders, and raises onColorChanged. Setting
 * SelectedColor works the other way: it converts to HSV, moves the sliders while callbacks are
 * suppressed, then notifies once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace DALRAZO
{
	[RequireComponent (typeof(RectTransform))]
	public class ColorPicker : MonoBehaviour
	{
		[Serializable]
		public class ColorPickerEvent : UnityEvent<Color> {}

		#region Child references

		public MaskableGraphic ColorPreview;

		[Space (6f)]
		public Slider HueSlider;
		public Slider SaturationSlider;
		public Slider ValueSlider;

		public Image HueGradient;
		public Image SaturationGradient;
		public Image ValueGradient;

		#endregion

		#region Private members & settings

		/// <summary>
		/// While true, all three slider callbacks return at once. Only the SelectedColor setter
		/// sets it, and only around its slider writes.
		/// </summary>
		bool m_ignoreCallback = false;

		[SerializeField]
		Color m_selectedColor = new Color (0.5f, 0.5f, 0.5f, 1f);

		[SerializeField, Space (6f)]
		ColorPickerEvent m_onColorChanged = new ColorPickerEvent ();

		/// <summary>
		/// HSV copy of the selected color. Callbacks rebuild RGB from these three rather than from
		/// m_selectedColor. Hue is kept in [0,1) by the wrap, and saturation and value are clamped
		/// to [0,1].
		/// </summary>
		float m_colorHue = 0;
		float m_colorSat = 1;
		float m_colorVal = 1;

		#endregion

		#region Public fields/properties

		/// <summary>
		/// Current color of this ColorPicker.
		/// </summary>
		public Color SelectedColor {
			get { return m_selectedColor; }
			set {
				m_selectedColor = value;
				Vector3 hsv = ColorUtil.RGB2HSV (m_selectedColor);
				m_colorHue = hsv.x;
				m_colorSat = hsv.y;
				m_colorVal = hsv.z;

				// NOTE: setting slider values invokes listeners (OnColorXXXXChanged),
				// and all listeners will ultimately invoke m_onColorChanged!
				// Use a flag to block notifications until we're done.
				m_ignoreCallback = true;
				HueSlider.value = m_colorHue;
				SaturationSlider.value = m_colorSat;
				ValueSlider.value = m_colorVal;
				m_ignoreCallback = false;

				// The preview, the gradients and the event are updated here, after the flag is
				// cleared, because the suppressed callbacks skipped them. Listeners therefore get
				// exactly one notification per assignment.
				ColorPreview.color = m_selectedColor;
				SaturationGradient.material.SetFloat ("_Hue", m_colorHue);
				SaturationGradient.material.SetFloat ("_Value", m_colorVal);
				ValueGradient.material.SetFloat ("_Hue", m_colorHue);
				ValueGradient.material.SetFloat ("_Saturation", m_colorSat);
				m_onColorChanged.Invoke (m_selectedColor);
			}
		}

		public ColorPickerEvent onColorChanged
		{
			get { return m_onColorChanged; }
			set { m_onColorChanged = value; }
		}

		#endregion


		//---------------------------------------------------------------------
		#region UI callbacks

		public void OnColorHueChanged (float val)
		{
			if (m_ignoreCallback)
				return;

			// wrap on hue (0<=h<1)
			m_colorHue = ((val % 1f) + 1) % 1f;

			// The wrap maps 1.25 to 0.25 and -0.25 to 0.75, and a slider at exactly 1 gives hue 0.
			// The new hue is then passed to the saturation and value gradients so their ranges
			// follow it.
			m_selectedColor = ColorUtil.HSV2RGB (m_colorHue, m_colorSat, m_colorVal);
			ColorPreview.color = m_selectedColor;

			SaturationGradient.material.SetFloat ("_Hue", m_colorHue);
			ValueGradient.material.SetFloat ("_Hue", m_colorHue);

			m_onColorChanged.Invoke (m_selectedColor);
		}

		public void OnColorSaturationChanged (float val)
		{
			if (m_ignoreCallback)
				return;

			m_colorSat = Mathf.Clamp01 (val);
			m_selectedColor = ColorUtil.HSV2RGB (m_colorHue, m_colorSat, m_colorVal);
			ColorPreview.color = m_selectedColor;

			// Only the value gradient receives saturation. The hue gradient's material is never
			// given saturation or value.
			ValueGradient.material.SetFloat ("_Saturation", m_colorSat);

			m_onColorChanged.Invoke (m_selectedColor);
		}

		public void OnColorValueChanged (float val)
		{
			if (m_ignoreCallback)
				return;

			m_colorVal = Mathf.Clamp01 (val);
			m_selectedColor = ColorUtil.HSV2RGB (m_colorHue, m_colorSat, m_colorVal);
			ColorPreview.color = m_selectedColor;

			// Only the saturation gradient receives value, mirroring the saturation callback.
			SaturationGradient.material.SetFloat ("_Value", m_colorVal);

			m_onColorChanged.Invoke (m_selectedColor);
		}

		#endregion

		//---------------------------------------------------------------------
		#region Private methods

		/// <summary>
		/// Sets the properties in a color picker gradient shader to adjust
		/// for the current slider handle width. This ensures that the altered
		/// color shaders match up precisely with the slider rectangle.
		/// </summary>
		/// <param name="gradImage">the gradient graphic</param>
		/// <param name="handleXform">the current slider-handle transform</param>
		void UpdateGradientPadding (Image gradImage, RectTransform handleXform)
		{
			// Get x-position of left/right sides of handle rect
			var handleCorners = new Vector3[4];
			handleXform.GetWorldCorners (handleCorners);
			// Taking the min and max over all four corners gives the horizontal extent whatever
			// order the corners come in.
			float handleMinX = Mathf.Min (handleCorners [0].x, handleCorners [1].x, handleCorners [2].x, handleCorners [3].x);
			float handleMaxX = Mathf.Max (handleCorners [0].x, handleCorners [1].x, handleCorners [2].x, handleCorners [3].x);

			// Get the x-position of left/right sides of slider boundary-rect.
			var gradCorners = new Vector3[4];
			(gradImage.transform as RectTransform).GetWorldCorners (gradCorners);
			float gradMinX = Mathf.Min (gradCorners [0].x, gradCorners [1].x, gradCorners [2].x, gradCorners [3].x);
			float gradMaxX = Mathf.Max (gradCorners [0].x, gradCorners [1].x, gradCorners [2].x, gradCorners [3].x);

			// Calculate props to align gradient shader to parent slider rect
			// based on current handle width.
			float hw = (handleMaxX - handleMinX) / 2;
			float fillWidth = gradMaxX - gradMinX;
			// Example: handle 20 wide, gradient 200 wide gives hw 10, gradScale 200/180 ≈ 1.11 and
			// gradOffset -0.05, so the shader's range spans from handle centre to handle centre.
			// If the handle is as wide as the gradient, the divisor is zero.
			float gradScale = fillWidth / (fillWidth - hw * 2);
			float gradOffset = -hw / fillWidth;

			gradImage.material.SetFloat ("_GradScale", gradScale);
			gradImage.material.SetFloat ("_GradOffset", gradOffset);
		}

		#endregion

		//---------------------------------------------------------------------
		#region Monobehaviour methods/callbacks

		// Use this for initialization
		void Start ()
		{
			// Subscribe to slider events
			HueSlider.onValueChanged.AddListener (OnColorHueChanged);
			SaturationSlider.onValueChanged.AddListener (OnColorSaturationChanged);
			ValueSlider.onValueChanged.AddListener (OnColorValueChanged);

			// Resize gradient edges to match slider handle middle
			UpdateGradientPadding (HueGradient, HueSlider.handleRect);
			// Padding is computed once here from world corners. Later changes to handle or slider
			// size are not reapplied.
			UpdateGradientPadding (SaturationGradient, SaturationSlider.handleRect);
			UpdateGradientPadding (ValueGradient, ValueSlider.handleRect);
		}

		// Update is called once per frame
		void Update ()
		{
		}

		#endregion
	}
}
