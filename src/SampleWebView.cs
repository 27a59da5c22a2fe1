/*
 * Creates a WebViewObject on its own GameObject in Awake and logs any message the page sends back.
 * loadURL hands a URL to it on macOS, iOS, web-player, Android and Samsung TV platforms. On every
 * other platform, including the Windows editor and player, loadURL does nothing.
 */
using UnityEngine;
public class SampleWebView : MonoBehaviour {
	public string SameDomainUrl;
	public GUIText status;
	public WebViewObject webViewObject;
	
	void Awake () {
		webViewObject = (new GameObject ("WebViewObject")).AddComponent<WebViewObject> ();
		webViewObject.Init (cb: (msg) => {
			Debug.Log (string.Format ("CallFromJS[{0}]", msg));
		});
	}
	
	public void loadURL(string url)
	{
		switch(Application.platform)
		{
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.OSXPlayer:
			case RuntimePlatform.IPhonePlayer:
				webViewObject.LoadURL(url);
                break;
            case RuntimePlatform.OSXWebPlayer:
            case RuntimePlatform.WindowsWebPlayer:
                webViewObject.LoadURL(url);
                break;
            case RuntimePlatform.Android:
            case RuntimePlatform.SamsungTVPlayer:
                webViewObject.LoadURL(url);
                break;
    	}
	}
}
