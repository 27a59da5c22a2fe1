/*
 * Turns a press or drag over a color texture into a picked color. Pointer down sets a dragging
 * flag and pointer up clears it. Pointer exit keeps the flag only while the first touch is moving.
 * Update calls updateColor on each frame the flag is set. updateColor maps the single touch into
 * local space, samples one texel of sourceTex, tints icon, moves pen and raises onColorChanged
 * with that color.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ColorTextureControl : Selectable, IPointerDownHandler, IPointerUpHandler,IPointerExitHandler
{
    
	[SerializeField]
	[Space(6)]
	private ColorListEvent m_onColorChanged = new ColorListEvent();
	public ColorListEvent onColorChanged
	{
		get { return m_onColorChanged; }
		set { m_onColorChanged = value; }
	}
	public Image colorImage;
	public Image icon;
	public Texture2D sourceTex;
	public GameObject pen;
	private int clickingIndex = -1;

	private bool dragging ;
	public static bool dragging2=false;

	void Start()
	{
	}
	void Update ()
	{
		if ( dragging)
			updateColor ();
	
	}
	public override void OnPointerDown (PointerEventData eventData)
	{
		base.OnPointerDown (eventData);
		dragging = true;
	}
	public override void OnPointerExit(PointerEventData eventData)
	{
		base.OnPointerExit (eventData);
		Debug.Log (eventData.position+"\t11111");
		// With no touches the flag is left as it was, so a mouse leaving the control does not end
		// the drag.
		if (Input.touchCount > 0) {

			if (Input.GetTouch(0).phase == TouchPhase.Moved) {
				
				Debug.Log (eventData.position+"\t22222");
				dragging = true;

			} else {
				
				Debug.Log (eventData.position+"\t33333");
				dragging=false;
			}
		}
			
	}
	public override void OnPointerUp (PointerEventData eventData)
	{
		base.OnPointerUp (eventData);
		dragging = false;

	}
	void  updateColor() 
	{
		float x = colorImage.rectTransform.rect.width; ////图片的宽高
		Vector3 posInImage;
		posInImage = new Vector3();
		// With zero or several touches posInImage stays at the origin and the x>0 && y>0 test
		// fails, so the later GetTouch(0) calls only run when exactly one touch exists.
		if(Input.touchCount == 1)
		{
			Vector3 posInWorld;
			posInWorld = new Vector3();
			posInWorld.x = Input.GetTouch(0).position.x;
			posInWorld.y = Input.GetTouch(0).position.y;
			posInImage = transform.worldToLocalMatrix.MultiplyPoint(posInWorld);
		}
		
		///判断如果不在image范围内就退出程序
		if(posInImage.x>0&&posInImage.y>0)
		{
			if (posInImage.x>=colorImage.rectTransform.rect.width)   
					return;
			   
			// The local x, as a fraction of the rect width, is scaled to a texel column. For
			// example, x = 50 in a 200-wide rect on a 256-wide texture gives floor(0.25 * 256) =
			// 64.
			int pixelX = Mathf.FloorToInt(posInImage.x/colorImage.rectTransform.rect.width * sourceTex.width);
			// Above the rect the row is held at the texture's top; the branch below then reads a
			// fixed row.
			int pixelY = Mathf.Min(Mathf.FloorToInt(posInImage.y/colorImage.rectTransform.rect.height * sourceTex.height), sourceTex.height - 1);
			Color[] colors = sourceTex.GetPixels(pixelX, pixelY, 1, 1);
			icon.color = colors[0];
			// Above the rect the pen stays at a fixed height and does not follow the finger's y.
			if(posInImage.y>=colorImage.rectTransform.rect.height )
			{
				pixelX = Mathf.FloorToInt(posInImage.x/colorImage.rectTransform.rect.width * sourceTex.width);
				pixelY = Mathf.FloorToInt(colorImage.rectTransform.rect.height/2 -20);
				colors = sourceTex.GetPixels(pixelX, pixelY, 1, 1);
				icon.color = colors[0];
				pen.transform.position = new Vector3(Input.GetTouch(0).position.x, colorImage.rectTransform.rect.height/2+200, 0);
			}
			else
			{
					pen.transform.position = new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 0);
			}
			m_onColorChanged.Invoke (colors[0]);
		}

	}

	/// Event delegate triggered when the collection of colors is changed.
	[System.Serializable]
	public class ColorListEvent : UnityEvent<Color> {}
}
