/*
 * Drives the character-confirmation screen. It shows the stored name and switches its buttons
 * between save, upload/share, web view and login states. On confirm it saves a screenshot and the
 * parameters to ParamCollector's current files.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterCreationConfirmHandler : MonoBehaviour
{
    public ParameterCollector ParamCollector;

    public InputField NameInputField;

    public Button uploadBtn,
                    completeBtn,
                    shareBtn,
                    logoutBtn,
                    closeWebViewBtn;

    public GameObject NextScreen;
	public ExtendManager em;
	public static int action =0;
    // Use this for initialization
    void Start()
    {
		action =0;
    }

    /// <summary>
    /// Each enable resets update_pictureIndex and sets action to 1. It loads the name stored at
    /// /Name (empty if none) and shows only the complete button, plus logout when logged in.
    /// </summary>
    public void OnEnable()
    {
		UpdateTarget.update_pictureIndex = 0;
		action =1;
		Debug.Log((this.NameInputField.text = ParamCollector.GetParam("/Name", string.Empty) as string) +"   charName");
        shareBtn.gameObject.SetActive(false);
        logoutBtn.gameObject.SetActive(false);
        completeBtn.gameObject.SetActive(true);
        closeWebViewBtn.gameObject.SetActive(false);

        if (ExtendData.isLogin)
            onLogin();
        else
            onLogout();
    }

    public void onCompleteSave() {
        uploadBtn.gameObject.SetActive(true);
        shareBtn.gameObject.SetActive(true);
        completeBtn.gameObject.SetActive(false);
    }

    /// <summary>
    /// uploadBtn keeps whatever state it had.
    /// </summary>
    public void openWebView() {
        shareBtn.gameObject.SetActive(false);
        logoutBtn.gameObject.SetActive(false);
        completeBtn.gameObject.SetActive(false);
        closeWebViewBtn.gameObject.SetActive(true);
    }

    public void closeWebView() {
        UpdateTarget.update_webViewGg = 0;
        uploadBtn.gameObject.SetActive(true);
        shareBtn.gameObject.SetActive(true);
        logoutBtn.gameObject.SetActive(true);
        completeBtn.gameObject.SetActive(false);
        closeWebViewBtn.gameObject.SetActive(false);
    }

    public void onLogin() {
        logoutBtn.gameObject.SetActive(true);
    }

    public void onLogout() {
        logoutBtn.gameObject.SetActive(false);
    }

    private bool ValidateName(string charName)
    {
        if (string.IsNullOrEmpty(charName))
            return false;

        return true;
    }

    /// <summary>
    /// NextScreen is hidden before the capture, which Unity takes at the end of the frame, so it
    /// stays out of the screenshot. An empty name is saved as the fixed default.
    /// </summary>
    public void OnNameConfirmed()
    {

		  
        NextScreen.SetActive(false);
		
		Application.CaptureScreenshot (ParamCollector.currentShotFile);
		
      ParamCollector.SetParam("/Name", ValidateName(NameInputField.text) ? NameInputField.text : "mhol");
      ParamCollector.SaveToFile(ParamCollector.currentParamFile);
        

    }
}
