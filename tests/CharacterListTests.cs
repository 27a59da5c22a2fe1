/*
 * Checks that characters saved through the edit flow appear in the list with their names and
 * thumbnails, and that the counter and the Edit and Upload buttons follow the selection.
 * SaveCharacter repeats the confirm screen's save steps, returns to the list and waits two frames
 * so that the list refreshes.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CharacterListTests : SceneTest
{
    /// <summary>Saves a character as the confirm screen does, with its capture.</summary>
    static void SaveCharacter(Scene scene, string name)
    {
        scene.Loader.newClick();
        scene.Collector.SetParam("/Name", name);
        Application.CaptureScreenshot(scene.Collector.currentShotFile);
        scene.Collector.SaveToFile(scene.Collector.currentParamFile);
        Host.Frame();
        scene.EditScreen.SetActive(false);
        scene.ListScreen.SetActive(true);
        Host.Frames(2);
    }

    [Fact]
    public void SavedCharactersBecomeItemsWithNameAndThumbnail()
    {
        var scene = Build();
        // With nothing saved, the counter reads 0 and the only item is the new-character row.
        Assert.Equal("0", scene.Loader.texttext.text);
        Assert.Single(scene.ListScroll.Items);
        Assert.False(scene.Loader.uploadBtn.activeSelf);

        SaveCharacter(scene, "Ann");
        SaveCharacter(scene, "Bob");

        Assert.Equal(3, scene.ListScroll.Items.Count);
        // Two saved characters give "1/2": the first position counted from one, over the saved
        // count.
        Assert.Equal("1/2", scene.Loader.texttext.text);
        var names = scene.Loader.LayoutRect.GetComponentsInChildren<Text>(true).Select(t => t.text).ToArray();
        Assert.Equal(new[] { "Ann", "Bob", "" }, names);
        var icon = scene.ListScroll.Items[1].GetComponentsInChildren<Image>(true).First(i => i.name == "AvatarIcon");
        Assert.Equal(360, icon.sprite.rect.width);
        Assert.True(scene.Loader.editBtn.activeSelf);

        // Position 2 is the new-character row, so neither Edit nor Upload shows.
        scene.Loader.OnIndexChanged(2);
        Assert.False(scene.Loader.uploadBtn.activeSelf);
        Assert.False(scene.Loader.editBtn.activeSelf);
        Assert.Empty(Errors);

        // Reopening the list after a thumbnail is deleted still gives all three rows and their
        // names without errors.
        File.Delete(Path.Combine(Folder, "image1.png"));
        scene.ListScreen.SetActive(false);
        scene.ListScreen.SetActive(true);
        Host.Frame();
        Assert.Equal(3, scene.ListScroll.Items.Count);
        Assert.Equal(new[] { "Ann", "Bob", "" }, scene.Loader.LayoutRect.GetComponentsInChildren<Text>(true).Select(t => t.text));
        Assert.Empty(Errors);
    }
}
