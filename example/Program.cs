// The start: plays the character-creation flow through the engine stand-in as a user would, and
// prints what each step shows. Its argument is the folder that is persistentDataPath.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Returns 0 when the run logged no error or exception and 1 otherwise; the handler below
    /// counts them in problems while the flow plays.
    /// </summary>
    public static int Main(string[] args)
    {
        // With no argument the characters folder goes under the system temp folder; GetFullPath
        // makes a relative argument absolute before it becomes persistentDataPath.
        string folder = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "characters"));
        Directory.CreateDirectory(folder);
        Application.persistentDataPath = folder;
        Application.platform = RuntimePlatform.Android;
        // These are set before Scene.Build, which sizes the canvas and screens from Screen.width
        // and Screen.height and places the carousels at half the width.
        Screen.width = 640;
        Screen.height = 360;
        Host.EchoLog = false;
        int problems = 0;
        Application.logMessageReceived += (condition, stack, type) =>
        {
            if (type == LogType.Exception || type == LogType.Error)
            {
                problems++;
                Console.WriteLine("  ! " + type + ": " + condition + "\n" + stack);
            }
        };

        Console.WriteLine("Characters in " + folder);
        var scene = Scene.Build();
        Host.Frames(5);
        ShowList(scene);

        // The new-character path runs only when the New button is shown and the carousel holds
        // more items than saved files (counted up to three), so one item is left over for the new
        // character.
        if (scene.Loader.sbnewBtn.activeSelf && scene.ListScroll.Items.Count > Saved(scene))
        {
            Console.WriteLine("New character");
            scene.Loader.sbnewBtn.GetComponent<Button>().onClick.Invoke();
            Host.Frames(5);
            Console.WriteLine("  gender " + scene.Collector.GetParam("/Gender") + ", to be saved as " + Path.GetFileName(scene.Collector.currentParamFile));
            Choose(scene.HairScroll, 1);
            Console.WriteLine("  hair picker: item 1 tapped, /Hair/HairIndex = " + scene.Collector.GetParam("/Hair/HairIndex")
                + ", hair worn: " + scene.Collector.Avatar.avatarInfo.GetPartIfExisting("hair").asset.name);
            Choose(scene.TattooScroll, 1);
            Console.WriteLine("  tattoo picker: item 1 tapped, /Face/TattooIndex = " + scene.Collector.GetParam("/Face/TattooIndex"));

            scene.ConfirmScreen.SetActive(true);
            Host.Frame();
            Console.WriteLine("Confirm screen: name field \"" + scene.Confirm.NameInputField.text + "\"");
            // Complete carries two listeners, OnNameConfirmed and then onCompleteSave, added in
            // that order by Scene.Build.
            scene.Confirm.completeBtn.onClick.Invoke();
            Host.Frame();
            string saved = scene.Collector.currentParamFile;
            // A capture file that is not on disk is reported as missing rather than stopping the
            // run.
            Console.WriteLine("  saved " + Path.GetFileName(saved) + " with /Name \"" + scene.Collector.GetParam("/Name")
                + "\", capture " + Path.GetFileName(scene.Collector.currentShotFile) + (File.Exists(scene.Collector.currentShotFile) ? "" : " (missing)"));
            var confirm = scene.Confirm;
            Console.WriteLine("  buttons shown: " + string.Join(", ", new[] { confirm.completeBtn, confirm.uploadBtn, confirm.shareBtn, confirm.logoutBtn, confirm.closeWebViewBtn }
                .Where(b => b.gameObject.activeSelf).Select(b => b.name)));
            // Share only opens the panel; the Target2 button then calls the share method of its
            // TargetShare, which Scene.Build gave target 2.
            confirm.shareBtn.onClick.Invoke();
            scene.SharePanel.transform.Find("Target2").GetComponent<Button>().onClick.Invoke();
            Host.Frame();
            Console.WriteLine("Share: Target2 tapped, update_share = " + UpdateTarget.update_share + ", panel open: " + scene.SharePanel.activeSelf);
            scene.ConfirmScreen.SetActive(false);
            scene.ListScreen.SetActive(true);
            Host.Frames(5);
            ShowList(scene);
        }
        else
            Console.WriteLine("The list is full: no new character");

        // Index of the last saved item, or -1 when no file is saved; Saved caps the count at
        // three, so this is at most 2.
        int last = Saved(scene) - 1;
        if (last >= 0)
        {
            Console.WriteLine("Upload of item " + last);
            Choose(scene.ListScroll, last);
            scene.Loader.uploadBtn.GetComponent<Button>().onClick.Invoke();
            Host.Frame();
            Console.WriteLine("  renamed \"" + scene.Collector.GetParam("/Name") + "\" in " + Path.GetFileName(scene.Collector.currentParamFile));
            Console.WriteLine("  web view got " + scene.WebView.webViewObject.url);
        }
        Console.WriteLine(problems == 0 ? "Done." : "Done, with " + problems + " errors logged.");
        return problems == 0 ? 0 : 1;
    }

    /// <summary>
    /// Counts the .chrxml files in persistentDataPath, capped at three; five files give 3.
    /// </summary>
    static int Saved(Scene scene)
    {
        return Math.Min(3, Directory.GetFiles(Application.persistentDataPath, "*.chrxml").Length);
    }

    static void Choose(ScrollSelector scroll, int index)
    {
        Scene.Tap(scroll, scroll.Items[index]);
        Host.Frames(10);
    }

    static void ShowList(Scene scene)
    {
        Console.WriteLine("Character list: label \"" + scene.Loader.texttext.text + "\"");
        // Every Text under LayoutRect, inactive ones included; row i is matched to carousel item i
        // by position in this array.
        var rows = scene.Loader.LayoutRect.GetComponentsInChildren<Text>(true);
        for (int i = 0; i < scene.ListScroll.Items.Count; i++)
        {
            // Each item built by Scene.Item holds two AvatarIcon images; First takes the first one
            // found and throws if there is none.
            var icon = scene.ListScroll.Items[i].GetComponentsInChildren<Image>(true).First(im => im.name == "AvatarIcon");
            // An item counts as saved only when a row of the same index exists and its text is not
            // empty; any other item is printed as the new character.
            bool saved = i < rows.Length && rows[i].text.Length > 0;
            Console.WriteLine("  item " + i + ": " + (saved ? "\"" + rows[i].text + "\", thumbnail " + (icon.sprite != null ? icon.sprite.rect.width + "px" : "none") : "new character"));
        }
        Console.WriteLine("  upload shown: " + scene.Loader.uploadBtn.activeSelf + ", edit shown: " + scene.Loader.editBtn.activeSelf);
    }
}
