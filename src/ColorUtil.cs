/*
 * Converts between RGB colors and HSV triples with every component in 0–1; RGB2HSV returns hue,
 * saturation and value as the Vector3's x, y and z.
 */
using UnityEngine;

public static class ColorUtil {

	public static Color HSV2RGB(float hue, float sat, float val)
	{
		// Hue picks a 60° sector H and a fraction f inside it: hue 0.25 gives 1.5, so H = 1 and f
		// = 0.5; hue 1 gives H = 6, which the final branch renders as red.
		float H = Mathf.Floor(hue * 6);
		float f = hue * 6 - H;

		float kr = val;
		float kg = val * (1 - sat);
		float kb = val * (1 - f * sat);

		float kh = val * (1 - (1 - f) * sat);

		if (H == 0)//Red
		{
			return new Color(kr,kh,kg);
		}
		else if (H == 1)//yellow
		{
			return new Color(kb,kr,kg);
		}else if (H == 2)//green
		{
			return new Color(kg,kr,kh);
		}else if (H == 3)//cyan
		{
			return new Color(kg,kb,kr);
		}
		else if (H == 4)//blue
		{
			return new Color(kh,kg,kr);
		}
		else if (H == 5)	//purple
		{
			return new Color(kr,kg,kb);
		}else
		{
			return new Color(kr,kh,kg);
		}
		
	}
	
	public static Vector3 RGB2HSV(Color color)
	{
		Vector3 HSV = new Vector3();
		
		float m =  Mathf.Min(color.r, color.g, color.b);
		float M =  Mathf.Max(color.r, color.g, color.b);
		HSV.z = M;
		float c = M - m;
		
		if(M > 0)
		{
			HSV.y = c/M;
		}else
		{
			HSV.y = 0;
			HSV.x = 0;
			return HSV;
		}
		if(c == 0)
		{
			HSV.x = 0;
			return HSV;
		}
		else if (color.r >= M)
		{
			HSV.x = (color.g - color.b)/c;
		}else if (color.g >= M)
		{
			HSV.x = 2 + (color.b - color.r) / c;
		}else
		{
			HSV.x = 4 + (color.r - color.g) / c;
		}
		
		

		// Red-sector hues run −1..1, so negatives wrap: (1, 0, 0.5) gives −0.5, then 5.5, then
		// 0.917.
		if(HSV.x < 0)HSV.x += 6;
		HSV.x = Mathf.Clamp01(HSV.x / 6.0f);
		
		return HSV;
	}
	
}
