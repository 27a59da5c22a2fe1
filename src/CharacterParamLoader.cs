/*
 * Lists up to three saved characters, turns each into a scroll item with a cropped thumbnail and
 * its stored name, and adds one more item for starting a new character when there is room.
 * OnEnable clears the old rows, reloads the character files and builds the items. The scroll
 * control reports the chosen index through OnIndexChanged, and the edit and upload handlers use
 * that index. Each handler loads the chosen file into the shared ParameterCollector and then
 * switches screens. OnDisable removes the added items, so every enable starts from an empty list.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CharacterParamLoader : MonoBehaviour
{
    public GameObject ButtonTemplate;
    public GameObject NewCharTemplate;

    public ParameterCollector ParamCollector;

    public GameObject NextScreen;
    public GameObject uploadScreen;

    public RectTransform LayoutRect;

    /// <summary>
    /// Index of the first row on the page. It is never changed here, so every page starts at 0.
    /// </summary>
    private static int PageStartIndex = 0;

    public ExtendManager ex;
    public Text texttext;

    /// <summary>
    /// allCharDocs, allCharFiles and shotFiles are parallel arrays. ReloadCharacters fills them
    /// together, so one index picks the same character in all three.
    /// </summary>
    XmlDocument[] allCharDocs;
    string[] allCharFiles;

    string[] shotFiles;

    public GameObject uploadBtn;
    public GameObject editBtn;
    public GameObject sbnewBtn;
    public GameObject Button_SwitchCam;
    public int Button_SwitchCam_Action;

    public GameObject temp;
    public int test;
    public int test1;
    public int test2;
    public int test3;
    [Space(6)]
    public ScrollSelector Scroll;
    public ScrollSelectorItem ItemTemplate;
    public ScrollSelectorItem newItemTemplate;

    /// <summary>
    /// Holds the scroll items this component added, so that OnDisable can remove exactly those from
    /// Scroll.Items.
    /// </summary>
    private List<ScrollSelectorItem> removeitems = new List<ScrollSelectorItem>();

    /// <summary>
    /// The page size. It caps how many files are loaded and how many rows are built, and the row
    /// spacing divides by one less than it.
    /// </summary>
    private static int PageCharCount = 3;

    private void ReloadCharacters()
    {
        // The files are sorted by path, so the first three in that order are loaded. Any further
        // files are ignored.
        string[] allFiles = System.IO.Directory.GetFiles(Application.persistentDataPath, "*.chrxml");
        System.Array.Sort(allFiles);
        Debug.Log(Application.persistentDataPath);
        List<XmlDocument> docs = new List<XmlDocument>();
        List<string> files = new List<string>();
        List<string> shotAll = new List<string>();
        int count = 0;
        foreach (var file in allFiles)
        {
            // After three files have been taken the loop breaks, so later files are never parsed.
            if (count++ >= PageCharCount) break;
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            docs.Add(doc);
            files.Add(file);
            // The preview path comes from the file's position in the list, not from the number in
            // its file name. For example, character0 and character5 get image0 and image1, the
            // thumbnails the list reads.
            shotAll.Add(System.IO.Path.Combine(Application.persistentDataPath, "image" + (docs.Count-1) + ".png"));
        }
        this.shotFiles = shotAll.ToArray();
        this.allCharDocs = docs.ToArray();
        this.allCharFiles = files.ToArray();
    }

    private void OnEnable()
    {
        Debug.Log("OnEnableOnEnableOnEnable");
        uploadBtn.SetActive(false);
        editBtn.SetActive(false);
        // Children are collected first and destroyed afterwards. Destroy is deferred to the end of
        // the frame, so the old rows still count toward childCount during this call.
        GameObject[] destroyChilds = new GameObject[LayoutRect.childCount];
        for (int i = 0; i < LayoutRect.childCount; i++)
        {
            destroyChilds[i] = LayoutRect.GetChild(i).gameObject;
        }
        foreach (GameObject child in destroyChilds)
        {
            Destroy(child);
        }

        // The collector is prepared before any row's click handler can load a file into it or set
        // a parameter on it.
        ParamCollector.Initialize();
        ParamCollector.ResetParams(true);

        this.ReloadCharacters();

        // Rows are spread evenly from the top edge downwards. For example, a 500-high layout with
        // 100-high rows gives totalRange 400 and intervalY 200, so rows 0, 1 and 2 sit at y = 200,
        // 0 and -200.
        float elementHeight = (ButtonTemplate.transform as RectTransform).rect.height;
        float totalRange = LayoutRect.rect.height - elementHeight;
        float intervalY = totalRange / (PageCharCount - 1);
        //“新捏人”按钮的数量变化
        texttext.text = allCharDocs.Length.ToString();
        Transform itemParent = ItemTemplate.transform.parent;
        // Saved rows use indices below allCharDocs.Length, and the row at exactly that index is
        // the new-character row. With two saves, i = 0 and 1 are saved rows and 2 is the new row.
        // With three saves there is no new row, and with none only i = 0 is built.
        for (int i = PageStartIndex; i < PageCharCount && i <= allCharDocs.Length; i++)
        {
            GameObject newElement;
            if (i == allCharDocs.Length)
            {
                newElement = Instantiate(ButtonTemplate);
            }
            else
            {
                newElement = Instantiate(NewCharTemplate);
            }
            RectTransform rect = newElement.transform as RectTransform;
            rect.SetParent(LayoutRect);

            var localPos = rect.localPosition;
            localPos.y = totalRange / 2 - (i - PageStartIndex) * intervalY;
            localPos.x = (ButtonTemplate.transform as RectTransform).localPosition.x;

            rect.localPosition = localPos;
            rect.localScale = Vector3.one;

            var text = newElement.GetComponentsInChildren<Text>(true)[0];
            // Index 1 is the second Image found in the prefab's children, inactive ones included.
            // It is the one that receives the preview shot.
            var image = newElement.GetComponentsInChildren<Image>(true)[1];
            var btn = newElement.GetComponent<Button>();

            ///“新捏人”时
            if (i == allCharDocs.Length)
            {
                // Finds the highest number after "character" among the loaded file names. Names
                // whose suffix does not parse are skipped. For character0 and character2, maxIdx
                // is 2, so the new file is character3.chrxml.
                int maxIdx = -1;
                foreach (var file in allCharFiles)
                {
                    string fileName = System.IO.Path.GetFileNameWithoutExtension(file);
                    string numberText = fileName.Substring("character".Length);
                    if (!int.TryParse(numberText, out var num)) continue;
                    if (num > maxIdx) maxIdx = num;
                }
                // The target file and index are set now, when the list is built, so a new
                // character started later is saved under the next free number.
                ParamCollector.currentParamFile = System.IO.Path.Combine(Application.persistentDataPath, "character" + (maxIdx + 1) + ".chrxml");
                ParamCollector.currentParamIndex = maxIdx + 1;
                ParamCollector.currentShotFile = System.IO.Path.Combine(Application.persistentDataPath, "image" + i + ".png");
                var mObj = Instantiate(newItemTemplate.gameObject);
                mObj.name = ItemTemplate.gameObject.name + i;
                (mObj.transform as RectTransform).SetParent(itemParent);
                var item = mObj.GetComponent<ScrollSelectorItem>();
                item.gameObject.SetActive(true);
                Scroll.Items.Add(mObj.GetComponent<ScrollSelectorItem>());
                removeitems.Add(item);

                btn.onClick.AddListener(delegate
                {
                    ParamCollector.SetParam("/Gender", AvatarGender.Male);
                    gameObject.SetActive(false);
                    NextScreen.SetActive(true);
                });
            }
            else
            {
                int idx = i;
                var mObj = Instantiate(ItemTemplate.gameObject);
                mObj.name = ItemTemplate.gameObject.name + i;
                (mObj.transform as RectTransform).SetParent(itemParent);
                var item = mObj.GetComponent<ScrollSelectorItem>();

                // Thumbnails are read as image{idx}.png from persistentDataPath. The directory is
                // created first if it does not exist.
                string filePath = string.Format("image{0}.png", idx);
                string strpath = Application.persistentDataPath;
                if (!System.IO.Directory.Exists(strpath))
                {
                    System.IO.Directory.CreateDirectory(strpath);
                }
                strpath = strpath + "/" + filePath;
                // A missing thumbnail gives a blank one.
                Texture2D texture = LoadPNG(strpath) ?? new Texture2D(2, 2);
                // Crops a centred square. For a 200×100 texture, width is 100 and x is 100, halved
                // to 50, so the square runs from x 50 to 150.
                int width = Mathf.Min(texture.width, texture.height);
                int x = texture.width - width;
                if (x > 1) {
                    x /= 2;
                }
               
                Image[] images = item.GetComponentsInChildren<Image>(true);
                foreach (var icon in images)
                {
                    if (icon.gameObject.name == "AvatarIcon") {
                        icon.sprite = Sprite.Create(texture, new Rect(x, 0, width, width), new Vector2(80 / texture.width, 80 / texture.height), 100);
                        Debug.Log(x + "\twwwwwwwwww\t" + width);
                    }
                    
                }
                item.gameObject.SetActive(true);
                Scroll.Items.Add(mObj.GetComponent<ScrollSelectorItem>());
                removeitems.Add(item);
                // The display name comes from the value attribute of the Param element whose name
                // is /Name.
                XmlNode nameNode = allCharDocs[i].DocumentElement.SelectSingleNode("//Parameters/Param[@name='/Name']");
                text.text = nameNode.Attributes["value"].Value;

                //这里只针对创建预览图
                string shotFile = shotFiles[idx];
                StartCoroutine(loadLocalImage(shotFile, image));

                // The layout row is built and wired with a click handler but kept inactive, as is
                // its preview image. The scroll items are what the player actually sees.
                image.gameObject.SetActive(false);

                btn.onClick.AddListener(delegate
                {
                    ParamCollector.LoadFromFile(allCharFiles[idx]);
                    ParamCollector.currentShotFile = shotFiles[idx];
                    ParamCollector.currentParamIndex = idx;
                    gameObject.SetActive(false);
                    NextScreen.SetActive(true);
                });
            }
            newElement.SetActive(false);

            // Runs on every pass of the loop, so the first item is re-selected after each addition
            // and the scroll is refreshed.
            Scroll.SelectIndex(0, true);
            Scroll.UpdateItems();
        }
    }

    /// <summary>
    /// Indices below the save count are saved characters. They show the upload and edit buttons and
    /// a position label, for example index 1 of 3 shows "2/3". Any higher index is the
    /// new-character item, which hides those controls.
    /// </summary>
    public void OnIndexChanged(int index)
    {
       
        Debug.Log(CharSelectAction.currentIndex + "\tCharSelectAction.currentIndex");
        currentIndex = index;
        if (index < this.allCharDocs.Length)
        {
            temp.SetActive(true);
            uploadBtn.SetActive(true);
            editBtn.SetActive(true);
            texttext.text = (this.currentIndex + 1) + "/" + this.allCharDocs.Length;   //当前序号变化
        }
        else
        {
            uploadBtn.SetActive(false);
            editBtn.SetActive(false);
            temp.SetActive(false);
        }
    }
    /// <summary>
    /// The last index reported by the scroll control. uploadClick and editClick read it.
    /// </summary>
    int currentIndex;

    /// <summary>
    /// Loads the selected character, renames it from its index, and saves it to the collector's
    /// currentParamFile before switching to the upload screen.
    /// </summary>
    public void uploadClick() {
        ParamCollector.LoadFromFile(allCharFiles[currentIndex]);
        ParamCollector.currentShotFile = shotFiles[currentIndex];
        ParamCollector.currentParamIndex = currentIndex;
        ParamCollector.SetParam("/Name", "存档 (" + ParamCollector.currentParamIndex + ")");
        ParamCollector.SaveToFile(ParamCollector.currentParamFile);
        gameObject.SetActive(false);
        uploadScreen.SetActive(true);
        ex.ui.onCompleteSave();
        ex.uploadClick();
    }

    public void editClick()
    {
        ParamCollector.LoadFromFile(allCharFiles[currentIndex]);
        ParamCollector.currentShotFile = shotFiles[currentIndex];
        ParamCollector.currentParamIndex = currentIndex;
        gameObject.SetActive(false);
        NextScreen.SetActive(true);
        OnDisable();
    }
   
    public void newClick() {
        ParamCollector.SetParam("/Gender", AvatarGender.Male);
        gameObject.SetActive(false);
        NextScreen.SetActive(true);
    }

    /// <summary>
    /// Returns null when the file does not exist. The 2×2 texture is only a placeholder, because
    /// LoadImage resizes it to the PNG's real size.
    /// </summary>
    public static Texture2D LoadPNG(string filePath)
    {

        Texture2D tex=null;

        if (System.IO.File.Exists(filePath))//判断文件是否存在
        {
            byte[] fileData = System.IO.File.ReadAllBytes(filePath);

            tex = new Texture2D(2,2);
            tex.LoadImage(fileData);
          
        }
        return tex;
    }

    /// <summary>
    /// A coroutine that waits for the WWW load to finish and then puts the result on the image's
    /// material.
    /// </summary>
    public static System.Collections.IEnumerator loadLocalImage(string filePath, Image img)
    {
        WWW www = new WWW(filePath);
        yield return www;
        img.material.mainTexture = www.texture;
    }


    /// <summary>
    /// Destroys the added items immediately rather than at frame end, so they are gone before the
    /// next OnEnable rebuilds the list. Scroll.Items is then cleared in full.
    /// </summary>
    private void OnDisable()
    {
        foreach (var item in removeitems)
        {
            Scroll.Items.Remove(item.GetComponent<ScrollSelectorItem>());
            DestroyImmediate(item.gameObject);
        }
        Scroll.Items.Clear();
        removeitems.Clear();
        Scroll.UpdateItems();
    }

    private void Awake() {
        // Resets the camera-switch action to 0 whenever the component wakes.
        Button_SwitchCam_Action = 0;
    }
    void UpdateItem()
    {
        
    }

    void Update()
    {
        
    }
}
