using UnityEngine;

/// <summary>
/// Behind the upload screen: hands the upload page of the character in the collector to the web
/// view, and closes the share panel.
/// </summary>
public class ExtendManager : MonoBehaviour
{
    public CharacterCreationConfirmHandler ui;
    public ParameterCollector ParamCollector;
    public SampleWebView webView;
    public GameObject sharePanel;

    public void uploadClick()
    {
        webView.loadURL(ExtendData.mhoUrl + ParamCollector.getUploadUrlData());
        ui.openWebView();
    }

    public void CloseShare()
    {
        sharePanel.SetActive(false);
    }
}
