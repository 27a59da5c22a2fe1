/*
 * Drives the list, edit and confirm screens of a built scene through their buttons, then checks
 * the collector, the avatars and the save folder. Saved writes character files and thumbnails
 * before Build so that the list finds them when it fills. A character file keeps its own number
 * while its thumbnail uses its list position: in the first test, files 0 and 2 sit at positions 0
 * and 1. Host.Frame lets frame-driven work run between steps, such as screenshot writes and list
 * refreshes. Static flags in ExtendData and UpdateTarget are set inside each test that depends on
 * them.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CharacterFlowTests : SceneTest
{
    /// <summary>Writes a saved character file and the thumbnail the list reads at that position.</summary>
    void Saved(int file, int position, string name, string gender, string extra = "")
    {
        // A Parameters list of Param elements with name and value attributes, the same shape that
        // SaveToFile is expected to write in the confirm test.
        File.WriteAllText(Path.Combine(Folder, "character" + file + ".chrxml"),
            "<Character><Parameters><Param name=\"/Gender\" value=\"" + gender + "\" /><Param name=\"/Name\" value=\"" + name + "\" />" + extra + "</Parameters></Character>");
        // The thumbnail is named after the list position, not the file number.
        File.WriteAllBytes(Path.Combine(Folder, "image" + position + ".png"), new Texture2D(8, 8).EncodeToPNG());
    }

    static Button Row(Scene scene, int index)
    {
        // Rows are the layout rect's children in list order, with the empty new-character row
        // after the saved ones.
        return scene.Loader.LayoutRect.GetChild(index).GetComponent<Button>();
    }

    [Fact]
    public void NewCharacterStartsMaleWithDefaultsUnderTheNextFileNumber()
    {
        Saved(0, 0, "Ann", "Female");
        Saved(2, 1, "Bob", "Female");
        var scene = Build();
        var c = scene.Collector;

        // Row 2 lies past the two saved characters, so clicking it starts a new character.
        Row(scene, 2).onClick.Invoke();

        Assert.Equal(AvatarGender.Male, c.GetParam("/Gender"));
        Assert.True(scene.Male.gameObject.activeSelf);
        Assert.False(scene.Female.gameObject.activeSelf);
        Assert.Equal(0, c.GetParam("/Hair/HairIndex"));
        Assert.Equal(0f, c.GetParam("/Skin/Melanin"));
        Assert.Equal("", c.GetParam("/Name"));
        // Files 0 and 2 exist, so the new file is character3, while its thumbnail takes the next
        // position, image2.
        Assert.Equal(Path.Combine(Folder, "character3.chrxml"), c.currentParamFile);
        Assert.Equal(Path.Combine(Folder, "image2.png"), c.currentShotFile);
        Assert.False(scene.ListScreen.activeSelf);
        Assert.True(scene.EditScreen.activeSelf);

        scene.EditScreen.SetActive(false);
        scene.ListScreen.SetActive(true);
        Host.Frame();
        // Coming back to the list and using newClick must give the male defaults again, hair
        // m_hair0 included.
        scene.Loader.newClick();
        Assert.Equal(AvatarGender.Male, c.GetParam("/Gender"));
        Assert.Equal("m_hair0", c.Avatar.avatarInfo.GetPartIfExisting("hair").asset.name);
        Assert.True(scene.EditScreen.activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void EditLoadsTheChosenFileAndOpensTheEditScreen()
    {
        Saved(0, 0, "Ann", "Male");
        Saved(1, 1, "Bea", "Female", "<Param name=\"/Hair/HairIndex\" value=\"1\" />");
        var scene = Build();
        var c = scene.Collector;

        // Selects position 1 first, because Edit loads whichever position is selected; here that
        // is Bea with hair index 1 on the female avatar.
        scene.Loader.OnIndexChanged(1);
        scene.Loader.editBtn.GetComponent<Button>().onClick.Invoke();

        Assert.Equal("Bea", c.GetParam("/Name"));
        Assert.Equal(AvatarGender.Female, c.GetParam("/Gender"));
        Assert.Equal("f_hair1", c.Avatar.avatarInfo.GetPartIfExisting("hair").asset.name);
        Assert.Equal(Path.Combine(Folder, "character1.chrxml"), c.currentParamFile);
        Assert.Equal(Path.Combine(Folder, "image1.png"), c.currentShotFile);
        Assert.False(scene.ListScreen.activeSelf);
        Assert.True(scene.EditScreen.activeSelf);

        scene.EditScreen.SetActive(false);
        scene.ListScreen.SetActive(true);
        Host.Frame();
        // Clicking a saved row loads it and opens the edit screen directly, just as Edit does.
        Row(scene, 0).onClick.Invoke();
        Assert.Equal("Ann", c.GetParam("/Name"));
        Assert.Equal(AvatarGender.Male, c.GetParam("/Gender"));
        Assert.Equal(0, c.currentParamIndex);
        Assert.True(scene.EditScreen.activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void ConfirmShowsTheNameThenWritesCaptureAndFile()
    {
        var scene = Build();
        var c = scene.Collector;
        // With an empty folder the new character is file 0 at position 0.
        scene.Loader.newClick();
        c.SetParam("/Name", "Ann");
        c.SetParam("/Hair/HairIndex", 1);

        // Activating the confirm screen copies the collector's name into the input field.
        scene.ConfirmScreen.SetActive(true);
        Assert.Equal("Ann", scene.Confirm.NameInputField.text);

        scene.Confirm.NameInputField.text = "Bianca";
        // Complete takes the field's text as the name and saves the file at once, but the
        // screenshot file appears only after a frame.
        scene.Confirm.completeBtn.onClick.Invoke();
        Assert.False(scene.EditScreen.activeSelf);
        Assert.False(File.Exists(c.currentShotFile));
        var saved = File.ReadAllText(Path.Combine(Folder, "character0.chrxml"));
        Assert.Contains("<Param name=\"/Hair/HairIndex\" value=\"1\" />", saved);
        Assert.Contains("<Param name=\"/Name\" value=\"Bianca\" />", saved);
        Host.Frame();
        Assert.True(File.Exists(Path.Combine(Folder, "image0.png")));
        // An empty field is saved under the name mhol instead.
        scene.Confirm.NameInputField.text = "";
        scene.Confirm.OnNameConfirmed();
        Assert.Contains("<Param name=\"/Name\" value=\"mhol\" />", File.ReadAllText(c.currentParamFile));
        Assert.Empty(Errors);
    }

    [Fact]
    public void ConfirmScreenButtonsFollowEachAction()
    {
        var scene = Build();
        var ui = scene.Confirm;
        // ExtendData.isLogin is static and decides whether logout shows when the confirm screen
        // opens.
        ExtendData.isLogin = true;
        scene.ConfirmScreen.SetActive(true);
        Assert.False(ui.shareBtn.gameObject.activeSelf);
        Assert.True(ui.logoutBtn.gameObject.activeSelf);
        Assert.True(ui.completeBtn.gameObject.activeSelf);
        Assert.False(ui.closeWebViewBtn.gameObject.activeSelf);
        scene.ConfirmScreen.SetActive(false);
        ExtendData.isLogin = false;
        scene.ConfirmScreen.SetActive(true);
        Assert.False(ui.logoutBtn.gameObject.activeSelf);

        // Complete hides itself and shows upload and share.
        ui.completeBtn.onClick.Invoke();
        Assert.True(ui.uploadBtn.gameObject.activeSelf);
        Assert.True(ui.shareBtn.gameObject.activeSelf);
        Assert.False(ui.completeBtn.gameObject.activeSelf);

        // Opening the web view hides share and logout and shows its close button.
        ui.openWebView();
        Assert.False(ui.shareBtn.gameObject.activeSelf);
        Assert.False(ui.logoutBtn.gameObject.activeSelf);
        Assert.True(ui.closeWebViewBtn.gameObject.activeSelf);

        // closeWebView resets the static counter to 0 and brings back the buttons that follow
        // Complete, logout included.
        UpdateTarget.update_webViewGg = 5;
        ui.closeWebView();
        Assert.Equal(0, UpdateTarget.update_webViewGg);
        Assert.True(ui.uploadBtn.gameObject.activeSelf);
        Assert.True(ui.shareBtn.gameObject.activeSelf);
        Assert.True(ui.logoutBtn.gameObject.activeSelf);
        Assert.False(ui.completeBtn.gameObject.activeSelf);
        Assert.False(ui.closeWebViewBtn.gameObject.activeSelf);

        ui.onLogout();
        Assert.False(ui.logoutBtn.gameObject.activeSelf);
        ui.onLogin();
        Assert.True(ui.logoutBtn.gameObject.activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void UploadRenamesSavesAndHandsTheUploadPageToTheWebView()
    {
        ExtendData.isLogin = true;
        Saved(0, 0, "Ann", "Male");
        Saved(1, 1, "Bea", "Female");
        var scene = Build();
        var c = scene.Collector;
        var ui = scene.Confirm;

        // Upload acts on the selected position, here the female Bea at position 1.
        scene.Loader.OnIndexChanged(1);
        scene.Loader.uploadBtn.GetComponent<Button>().onClick.Invoke();

        // Uploading renames the character to a fixed name carrying the number 1 and saves that
        // name to its file.
        Assert.Equal("存档 (1)", c.GetParam("/Name"));
        Assert.Contains("value=\"存档 (1)\"", File.ReadAllText(Path.Combine(Folder, "character1.chrxml")));
        // The web view gets the base URL followed by the URL-encoded upload data, which begins
        // with gender=1 for this female character.
        Assert.Equal(ExtendData.mhoUrl + c.getUploadUrlData(), scene.WebView.webViewObject.url);
        Assert.StartsWith("gender%3D1", c.getUploadUrlData());
        Assert.False(scene.ListScreen.activeSelf);
        Assert.True(scene.ConfirmScreen.activeSelf);
        Assert.True(ui.uploadBtn.gameObject.activeSelf);
        Assert.False(ui.shareBtn.gameObject.activeSelf);
        Assert.False(ui.logoutBtn.gameObject.activeSelf);
        Assert.False(ui.completeBtn.gameObject.activeSelf);
        Assert.True(ui.closeWebViewBtn.gameObject.activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void ShareStoresTheTargetAndClosesTheSharePanel()
    {
        var scene = Build();
        // update_share is static, so it is zeroed before the press.
        UpdateTarget.update_share = 0;
        scene.Confirm.shareBtn.onClick.Invoke();
        Assert.True(scene.SharePanel.activeSelf);

        // Each share target stores its own number, so Target2 gives 2 and closes the panel.
        scene.SharePanel.transform.Find("Target2").GetComponent<Button>().onClick.Invoke();

        Assert.Equal(2, UpdateTarget.update_share);
        Assert.False(scene.SharePanel.activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void NewCharacterSavedThroughConfirmShowsItsThumbnailWhenTheListReopens()
    {
        var scene = Build();
        // In an empty list, row 0 is the new-character row.
        Row(scene, 0).onClick.Invoke();
        scene.ConfirmScreen.SetActive(true);
        scene.Confirm.completeBtn.onClick.Invoke();
        Host.Frame();
        scene.ConfirmScreen.SetActive(false);
        scene.ListScreen.SetActive(true);
        // Two frames let the list rebuild and load the thumbnail that was written a frame after
        // the save.
        Host.Frames(2);

        Assert.Empty(Errors);
        // One saved character plus the new-character row.
        Assert.Equal(2, scene.ListScroll.Items.Count);
        var icon = scene.ListScroll.Items[0].GetComponentsInChildren<Image>(true).First(i => i.name == "AvatarIcon");
        Assert.Equal(360, icon.sprite.rect.width);
    }
}
