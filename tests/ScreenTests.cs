/*
 * Drives screen-switching and UI helper components through built scenes and simulated frames, then
 * checks the active states and field values each one leaves behind. Most setups build a game
 * object inactive, add a component and fill its fields, and only then activate it, so no
 * enable-time code runs against empty fields. Host.Frame advances the scene, and Errors, from
 * SceneTest, is expected to stay empty where a test checks it. Two tests share EmptiedName, and
 * the photo test removes only the directories it found missing.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreenTests : SceneTest
{
    [Fact]
    public void TabsShowTheirScreenAndPartTogglesHideCreationScreen()
    {
        // Kept inactive until both arrays are set, so the switcher's enable-time code never runs
        // before its toggles and screens exist.
        var tabs = Scene.Make("Tabs", null);
        tabs.SetActive(false);
        var switcher = tabs.AddComponent<SubScreenSwitcher>();
        switcher.Toggles = new[] { Scene.Widget<Toggle>("Tab0", null), Scene.Widget<Toggle>("Tab1", null) };
        switcher.SubScreens = new[] { Scene.Make("Screen0", null), Scene.Make("Screen1", null) };
        tabs.SetActive(true);

        var menu = Scene.Make("PartMenu", null);
        menu.SetActive(false);
        var parts = menu.AddComponent<PartMenuContral>();
        var toggles = Enumerable.Range(0, 4).Select(i => Scene.Widget<Toggle>("Part" + i, null)).ToArray();
        parts.faceSkin = toggles[0];
        parts.hairStyle = toggles[1];
        parts.underWear = toggles[2];
        parts.tattoo = toggles[3];
        var creation = parts.screen_charCreation = Scene.Make("CharCreation", null);
        menu.SetActive(true);
        Host.Frame();

        // Turning on the second tab is expected to show only the second screen and hide the first.
        switcher.Toggles[1].isOn = true;
        Assert.False(switcher.SubScreens[0].activeSelf);
        Assert.True(switcher.SubScreens[1].activeSelf);

        // toggles[2] is the underWear toggle, and turning it on is expected to hide the creation
        // screen.
        toggles[2].isOn = true;
        Assert.False(creation.activeSelf);
        // Creation is shown again by hand, then the menu is disabled and re-enabled. That
        // re-enable is expected to turn all four part toggles off and hide creation once more.
        creation.SetActive(true);
        menu.SetActive(false);
        menu.SetActive(true);
        Assert.All(toggles, t => Assert.False(t.isOn));
        Assert.False(creation.activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void EnabledScreensShowPartMenuAndFakeShadows()
    {
        var partMenu = Scene.Make("PartMenu", null);
        var shadow = Scene.Make("FakeShadow", null);
        var creation = Scene.Make("CharCreation", null);
        var edit = Scene.Make("EditTwo", null);
        // All four objects start inactive, so the components below are added and wired before any
        // of their enable code runs.
        foreach (var go in new[] { partMenu, shadow, creation, edit }) go.SetActive(false);
        creation.AddComponent<ScreenCharCreation>().PartMenu = partMenu;
        creation.AddComponent<FakeShadowHandler>().FakeShadows = new[] { shadow };
        edit.AddComponent<EditScreenTwo>().PartMenu = partMenu;

        // Enabling creation shows the shared part menu and the fake shadow. Disabling it hides the
        // shadow again.
        creation.SetActive(true);
        Assert.True(partMenu.activeSelf);
        Assert.True(shadow.activeSelf);
        creation.SetActive(false);
        Assert.False(shadow.activeSelf);

        // The menu is hidden first, so the edit screen has to show it again by itself.
        partMenu.SetActive(false);
        edit.SetActive(true);
        Assert.True(partMenu.activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void HiderInversedActiveAndHairSelectorFollowTheirFlags()
    {
        var master = Scene.Make("Master", null);
        var slave = Scene.Make("Slave", null);
        var target = Scene.Make("HairTarget", null);
        slave.SetActive(false);
        target.SetActive(false);
        var hider = Scene.Make("Hider", null).AddComponent<Hider>();
        hider.Masters = new[] { master };
        hider.Slaves = new[] { slave };
        // One frame lets the hider copy the master's state, active here, onto the inactive slave.
        Host.Frame();
        Assert.True(slave.activeSelf);

        // With the master off, the next frame turns the slave off. The hair selector, whose temp
        // is that same inactive master, turns its target on.
        master.SetActive(false);
        var hair = Scene.Make("HairSelector", null).AddComponent<HairSelector>();
        hair.temp = master;
        hair.target = target;
        Host.Frame();
        Assert.False(slave.activeSelf);
        Assert.True(target.activeSelf);

        // SetInversedActive sets the object's own active state to the opposite of its argument.
        var inversed = Scene.Make("Inversed", null).AddComponent<InversedActive>();
        inversed.SetInversedActive(true);
        Assert.False(inversed.gameObject.activeSelf);
        inversed.SetInversedActive(false);
        Assert.True(inversed.gameObject.activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void CharSelectActionSelectsTheIndexInItsName()
    {
        var scroll = Scene.Widget<ScrollSelector>("Scroll", null);
        for (int i = 0; i < 3; i++) scroll.Items.Add(Scene.Item("Item" + i, scroll.transform));
        // The object name is split on the separator in temp, and the trailing 2 becomes the index.
        // That index is selected in the scroll, stored in the static currentIndex, and shown
        // through item 2's Selected object.
        var action = Scene.Make("char_item_2", null).AddComponent<CharSelectAction>();
        action.ss = scroll;
        action.temp = new[] { '_' };
        action.showTarget();
        Assert.Equal(2, scroll.SelectedIndex);
        Assert.Equal(2, CharSelectAction.currentIndex);
        Assert.True(scroll.Items[2].Selected.activeSelf);
    }

    [Fact]
    public void LogoHidesAfterItsTime()
    {
        var logo = Scene.Make("Logo", null);
        var timer = Scene.Make("Intro", null).AddComponent<Logo>();
        timer.logo = logo;
        timer.time = 0.05f;
        // The frame counts bracket the 0.05 s delay: the logo is still shown after two frames and
        // is hidden after the third.
        Host.Frames(2);
        Assert.True(logo.activeSelf);
        Host.Frame();
        Assert.False(logo.activeSelf);
    }

    [Fact]
    public void PicturesAlternateEveryTime2()
    {
        var pictures = new[] { Scene.Make("First", null), Scene.Make("Second", null) };
        var show = Scene.Make("Pictures", null).AddComponent<ShowPicture>();
        show.obj = pictures;
        show.time = 0.05f;
        show.time2 = 0.09f;
        // Expected sequence: the first picture after two frames, the second from the third frame
        // (time 0.05), still the second after three more frames, and the first again at the
        // seventh frame, 0.09 s (time2) later.
        Host.Frames(2);
        Assert.Equal(new[] { true, false }, pictures.Select(p => p.activeSelf));
        Host.Frame();
        Assert.Equal(new[] { false, true }, pictures.Select(p => p.activeSelf));
        Host.Frames(3);
        Assert.Equal(new[] { false, true }, pictures.Select(p => p.activeSelf));
        Host.Frame();
        Assert.Equal(new[] { true, false }, pictures.Select(p => p.activeSelf));
    }

    /// <summary>The guarded name field after "Ann" was typed and then emptied.</summary>
    static InputField EmptiedName()
    {
        var form = Scene.Ui("Form", null, 400, 300);
        form.SetActive(false);
        // The form stays inactive while all four fields are assigned to the guard. The frame after
        // activation lets the guard's start-up code run.
        var guard = form.AddComponent<TestInput>();
        guard.mainInputField = Scene.Widget<InputField>("Name", form.transform);
        guard.mainInputField1 = Scene.Widget<InputField>("Birthday", form.transform);
        guard.mainInputField2 = Scene.Widget<InputField>("Mail", form.transform);
        guard.mainInputField3 = Scene.Widget<InputField>("Chat", form.transform);
        form.SetActive(true);
        Host.Frame();
        // Typing a name and then emptying the field. Callers expect the guard to have put the name
        // back at once.
        guard.mainInputField.text = "Ann";
        guard.mainInputField.text = "";
        return guard.mainInputField;
    }

    [Fact]
    public void EmptiedNameIsRestoredThenClearedWhenEditingDoesNotEnd()
    {
        var name = EmptiedName();
        Assert.Equal("Ann", name.text);
        // If editing never ends, the restored text is expected to be cleared within three frames.
        Host.Frames(3);
        Assert.Equal("", name.text);
        Assert.Empty(Errors);
    }

    [Fact]
    public void RestoredNameIsKeptWhenEditingEnds()
    {
        var name = EmptiedName();
        // Ending the edit keeps the restored name, even after six frames, twice the wait that
        // clears it otherwise.
        name.onEndEdit.Invoke("Ann");
        Host.Frames(6);
        Assert.Equal("Ann", name.text);
        Assert.Empty(Errors);
    }

    [Fact]
    public void PhotoOnAndroidIsWrittenToTheAlbumElsewhereToTheDataFolderAndItsNameLogged()
    {
        const string album = "/mnt/sdcard/DCIM/ARphoto";
        // Only directories missing before the test are recorded. They are listed deepest first, so
        // the finally block can remove them with non-recursive deletes, which need empty folders.
        var created = new[] { album, "/mnt/sdcard/DCIM", "/mnt/sdcard" }.Where(d => !Directory.Exists(d)).ToArray();
        string file = null;
        try
        {
            var photo = Scene.Make("PhotoButton", null).AddComponent<Takephoto>();
            Host.Frame();
            // SendMessage reaches the component's OnClick. One more frame lets the photo be
            // written and its file name be logged in test.txt under Folder.
            photo.gameObject.SendMessage("OnClick");
            Host.Frame();
            // Under the host's starting platform, the single logged name is a file in the album
            // directory, expected to decode as a 640 by 360 image.
            file = album + "/" + File.ReadAllLines(Path.Combine(Folder, "test.txt")).Single();
            var texture = new Texture2D(1, 1);
            Assert.True(texture.LoadImage(File.ReadAllBytes(file)));
            Assert.Equal(new[] { 640, 360 }, new[] { texture.width, texture.height });

            // On iPhone, the second line of test.txt names a file inside Folder instead of the
            // album.
            Application.platform = RuntimePlatform.IPhonePlayer;
            photo.gameObject.SendMessage("OnClick");
            Host.Frame();
            Assert.True(texture.LoadImage(File.ReadAllBytes(Path.Combine(Folder, File.ReadAllLines(Path.Combine(Folder, "test.txt"))[1]))));
            Assert.Empty(Errors);
        }
        finally
        {
            if (file != null) File.Delete(file);
            foreach (var dir in created) if (Directory.Exists(dir)) Directory.Delete(dir);
        }
    }

    [Fact]
    public void UrlReachesWebViewOnListedPlatformsOnly()
    {
        var web = Scene.Make("WebView", null).AddComponent<SampleWebView>();
        // A URL is passed on under the starting platform and on iPhone. A call made under Windows
        // leaves the earlier URL in place.
        web.loadURL("http://host/android");
        Assert.Equal("http://host/android", web.webViewObject.url);
        Application.platform = RuntimePlatform.WindowsPlayer;
        web.loadURL("http://host/windows");
        Assert.Equal("http://host/android", web.webViewObject.url);
        Application.platform = RuntimePlatform.IPhonePlayer;
        web.loadURL("http://host/iphone");
        Assert.Equal("http://host/iphone", web.webViewObject.url);
    }

    [Fact]
    public void ShareFetchesActivityOnce()
    {
        int fetched = 0;
        // Counts log lines that report fetching the current activity. The handler is removed
        // before asserting, so it does not outlive this test.
        Application.LogCallback count = (message, stack, type) =>
        {
            if (message == "com.unity3d.player.UnityPlayer.GetStatic currentActivity") fetched++;
        };
        Application.logMessageReceived += count;
        Scene.Make("Share", null).AddComponent<Share>();
        // Three frames must produce exactly one fetch, so frames after the first must not repeat
        // it.
        Host.Frames(3);
        Application.logMessageReceived -= count;
        Assert.Equal(1, fetched);
        Assert.Empty(Errors);
    }
}
