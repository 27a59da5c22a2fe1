/*
 * Formats the red, green and blue channels of a Color as text, either as six hex digits or as one
 * decimal number; alpha is ignored.
 */
using UnityEngine;

public class ColorStringUtil {
		static char[] hexDigits = {
			'0', '1', '2', '3', '4', '5', '6', '7',
			'8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
		
		/// <summary>
		/// Each channel is scaled to 0..255 and truncated: red 1, green 0.5, blue 0 give 255, 127,
		/// 0 and so FF7F00.
		/// </summary>
		public static string ColorToHexString (Color color)
		{
			byte[] bytes = new byte[3];
			// Channels outside [0,1] wrap in the byte cast.
			bytes[0] = (byte) (color.r * 255);
			bytes[1] = (byte) (color.g * 255);
			bytes[2] = (byte) (color.b * 255);
			char[] chars = new char[bytes.Length * 2];
			
			for (int i = 0; i < bytes.Length; i++) {
				int b = bytes[i];
				chars[i * 2] = hexDigits[b >> 4];
				chars[i * 2 + 1] = hexDigits[b & 0xF];
			}
			return new string(chars);
		}
		
		public static string ColorToDecString (Color color)
		{
			// Packs RGB as 0xRRGGBB, so white gives 16777215.
			int num = (int) (color.r * 255) * 65536 + (int) (color.g * 255) * 256 + (int) (color.b * 255);
			return num.ToString ();
		}
}
