/*
 * Holds process-wide static login state, account identifiers and base request URLs. Each URL
 * string ends in ? or &, so query parameters can be appended directly.
 */
using System.Security.Policy;
using UnityEngine;

public class ExtendData
{

	public static bool isLogin = true;
	public static string openid = "123456";
	public static string access_token = "8888";
	public static string qq = "12345678";
	public static string ptloginUrl = "http://ptlogin2.qq.com/jump?keyindex=19&daid=YOUR_APP_ID&";
	public static string mhoUrl ="http://promo.example/act/select/index2.htm?";
	public static string shareUrl = "http://share.example/benchmark/index.php?sModel=shareCount&sAction=recordBenchMark&";
	public static string androidPicturePath = string.Empty;
}
