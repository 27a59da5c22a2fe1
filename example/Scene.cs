// The host's part: builds in code what the scene and its assets would hold, with blank
// placeholder art, and joins the scripts as the scene would.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Holds every object the flow touches, so Program can reach screens, carousels and handlers
/// directly; Build is the only place that creates and fills one.
/// </summary>
public class Scene
{
    /// <summary>The face groups and the leaf controllers that the upload data reads.</summary>
    public static readonly string[][] FaceWeights =
    {
        new[] { "Brow", "mei_nei_shangxia", "mei_nei_zuoyou", "mei_nei_qianhou", "mei_nei_jiaodu", "mei_wai_shangxia", "mei_wai_zuoyou", "mei_wai_qianhou", "mei_wai_jiaodu" },
        new[] { "Eye", "yan_shang_shangxia", "yan_shang_jiaodu", "yan_xia_shangxia", "yan_xia_jiaodu", "yan_pi_zy", "yan_sx", "yan_jj", "yan_jd", "yan_nei_zy", "yan_wai_zy" },
        new[] { "Nose", "bi_yi_zy", "bi_yi_sx", "bi_yi_qh", "bi_yi_jd", "bi_j_sx", "bi_j_qh", "bi_j_jd", "bi_l_qh", "bi_l_sx", "bi_l_zy", "bi_l_jd", "bi_sx", "bi_qh" },
        new[] { "Mouth", "zui_sx", "zui_qh", "zui_sc_h", "zui_xc_h", "zui_k", "zui_j", "zui_sc", "zui_xc" },
        new[] { "Other", "e_qh", "xiaba_sx", "xiaba_qh", "xiaba_jd", "quangu_dx", "quangu_sx", "lianjia" },
    };

    /// <summary>
    /// Root parents the whole scene; Assets stays inactive and holds the part prefabs and the
    /// list-row templates, which keeps them out of the live screens.
    /// </summary>
    public GameObject Root, Assets;
    public ParameterCollector Collector;
    /// <summary>
    /// These six read through to the collector, so they reflect only what Avatar has handed to it
    /// for each gender.
    /// </summary>
    public AvatarAssembler Male { get { return Collector.MaleAvatar; } }
    public AvatarAssembler Female { get { return Collector.FemaleAvatar; } }
    public AvatarPartList MaleParts { get { return Collector.AvatarPartList_Male; } }
    public AvatarPartList FemaleParts { get { return Collector.AvatarPartList_Female; } }
    public TattooList MaleTattoos { get { return Collector.TattooList_Male; } }
    public TattooList FemaleTattoos { get { return Collector.TattooList_Female; } }
    public RectTransform Canvas;
    public GameObject ListScreen, EditScreen, ConfirmScreen, SharePanel;
    public CharacterParamLoader Loader;
    public ScrollSelector ListScroll, HairScroll, TattooScroll;
    public AvatarPartSelector HairPicker;
    public TattooSelector TattooPicker;
    public CharacterCreationConfirmHandler Confirm;
    public ExtendManager Extend;
    public SampleWebView WebView;

    /// <summary>
    /// A null parent leaves the object at the top of the hierarchy; with a parent, SetParent with
    /// false keeps local values rather than world ones.
    /// </summary>
    public static GameObject Make(string name, Transform parent)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Size is set first and localPosition after parenting, so x and y count from the parent's
    /// pivot; the canvas in Build has its pivot at its lower-left corner.
    /// </summary>
    public static GameObject Ui(string name, Transform parent, float width, float height, float x = 0, float y = 0)
    {
        var go = new GameObject(name, typeof(RectTransform));
        var rt = (RectTransform)go.transform;
        rt.sizeDelta = new Vector2(width, height);
        if (parent != null) rt.SetParent(parent, false);
        rt.localPosition = new Vector3(x, y, 0);
        return go;
    }

    public static T Widget<T>(string name, Transform parent, float width = 100, float height = 40) where T : Component
    {
        return Ui(name, parent, width, height).AddComponent<T>();
    }

    /// <summary>
    /// Every icon in the scene has this shape: a blank 8 by 8 texture used whole, with its pivot at
    /// the centre.
    /// </summary>
    public static Sprite Icon()
    {
        return Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f), 100);
    }

    /// <summary>A carousel item: Selected and Unselected, each with an AvatarIcon image.</summary>
    public static ScrollSelectorItem Item(string name, Transform parent)
    {
        // Selected and Unselected are separate children, so each carries its own AvatarIcon image;
        // the root also gets a CanvasGroup.
        var go = Ui(name, parent, 100, 100);
        var item = go.AddComponent<ScrollSelectorItem>();
        go.AddComponent<CanvasGroup>();
        item.Selected = Ui("Selected", go.transform, 100, 100);
        item.Unselected = Ui("Unselected", go.transform, 100, 100);
        Widget<Image>("AvatarIcon", item.Selected.transform, 90, 90);
        Widget<Image>("AvatarIcon", item.Unselected.transform, 90, 90);
        // Left inactive, because the object is handed out as a template rather than shown as an
        // item.
        go.SetActive(false);
        return item;
    }

    /// <summary>
    /// The item template is created as the carousel's first child, named ItemSample, and is handed
    /// back through template to the picker or loader that uses it.
    /// </summary>
    public static ScrollSelector Carousel(string name, Transform parent, float x, float y, out ScrollSelectorItem template)
    {
        var go = Ui(name, parent, 400, 120, x, y);
        var scroll = go.AddComponent<ScrollSelector>();
        template = Item("ItemSample", go.transform);
        return scroll;
    }

    /// <summary>A part prefab: a copy of the rig's root and head, the extra bones, and one skinned mesh.</summary>
    public GameObject Prefab(string name, string[] shaders, params string[] extraBones)
    {
        // Each part prefab gets its own Bip01 and Head under Assets, with the same names as the
        // avatar rig that Avatar builds.
        var root = Make(name, Assets.transform);
        var bip = Make("Bip01", root.transform).transform;
        var head = Make("Head", bip).transform;
        var bones = new List<Transform> { head };
        var parent = head;
        // A name without a leading dash goes under Head and becomes the parent of the dashed names
        // after it; a dashed name loses the dash and goes under that parent. For Hair, -Hair_L,
        // -Hair_R this gives Head/Hair/Hair_L and Head/Hair/Hair_R, with bones Head, Hair, Hair_L,
        // Hair_R.
        foreach (var b in extraBones)
        {
            var bone = Make(b.TrimStart('-'), b.StartsWith("-") ? parent : head).transform;
            if (!b.StartsWith("-")) parent = bone;
            bones.Add(bone);
        }
        var smr = Make(name + "_mesh", root.transform).AddComponent<SkinnedMeshRenderer>();
        smr.bones = bones.ToArray();
        smr.rootBone = bip;
        var mats = new Material[shaders.Length];
        // One material per shader name, in order, so the face prefab gets three material slots and
        // the inner prefabs two.
        for (int i = 0; i < shaders.Length; i++) mats[i] = new Material(Shader.Find(shaders[i]));
        smr.sharedMaterials = mats;
        return root;
    }

    /// <summary>
    /// The asset's name is the prefab's name, or the part string when no prefab is given, as for
    /// the hair parts, which Avatar renames afterwards.
    /// </summary>
    public AvatarPart Part(AvatarGender gender, string part, GameObject prefab, params GameObject[] hairPrefabs)
    {
        var asset = ScriptableObject.CreateInstance<AvatarPart>();
        asset.name = prefab == null ? part : prefab.name;
        asset.Gender = gender;
        asset.Part = part;
        asset.Prefab = prefab;
        asset.HairPrefabs = hairPrefabs;
        asset.Icon = Icon();
        return asset;
    }

    static FXLEffector Effector(string name, string type, string bone = null)
    {
        var e = ScriptableObject.CreateInstance<FXLEffector>();
        e.Name = name;
        e.Type = type;
        e.BoneName = bone;
        return e;
    }

    static void Add(FXLEffector group, FXLEffector child)
    {
        // Each child hangs from the group through its own controller, in the order added.
        group.Controllers.Add(new FXLController { Effector = child });
    }

    /// <summary>Groups Brow, Eye, Nose, Mouth and Other with their leaf controllers; the first drives Brow_L.</summary>
    public static FXLObject Profile()
    {
        // Each FaceWeights row becomes a group under Root, named by its first entry, and every
        // later entry becomes a leaf effector of type group with no bone; Root gets five groups,
        // and Eye, for one, gets ten leaves.
        var root = Effector("Root", "group");
        foreach (var names in FaceWeights)
        {
            var group = Effector(names[0], "group");
            Add(root, group);
            for (int i = 1; i < names.Length; i++) Add(group, Effector(names[i], "group"));
        }
        var brow = Effector("Brow_L_Up", "bone", "Brow_L");
        // Only this effector carries offsets: 0.01 on position Z and 0.2 on rotation Z, which is
        // in radians by FXLEffector's rule.
        brow.PosOffset = new Vector3(0, 0, 0.01f);
        brow.RotOffset = new Vector3(0, 0, 0.2f);
        // Controllers[0] is the Brow group, since Brow is the first FaceWeights row, and its
        // Controllers[0] is the mei_nei_shangxia leaf, which receives Brow_L_Up.
        Add(root.Controllers[0].Effector.Controllers[0].Effector, brow);
        var profile = ScriptableObject.CreateInstance<FXLObject>();
        profile.RootEffector = root;
        return profile;
    }

    /// <summary>Builds the gender's avatar, part lists and tattoos, and hands them to the collector.</summary>
    void Avatar(AvatarGender gender, FXLObject profile)
    {
        // The m or f prefix goes on every asset name, giving names such as m_face0, f_hair1 and
        // f_hair1_hat.
        string g = gender == AvatarGender.Male ? "m" : "f";
        // The avatar is a child of Root, outside the inactive Assets; its Head holds Brow_L, the
        // bone that Brow_L_Up names, and Jaw.
        var avatar = Make(gender.ToString(), Root.transform);
        var bip = Make("Bip01", avatar.transform).transform;
        var head = Make("Head", bip).transform;
        Make("Brow_L", head);
        Make("Jaw", head);
        var face = avatar.AddComponent<FaceCustomizer>();
        face.FXLProfile = profile;
        var assembler = avatar.AddComponent<AvatarAssembler>();

        string[] skin = { "DALRAZO/MHFSkin_G" };
        var list = ScriptableObject.CreateInstance<AvatarPartList>();
        list.Gender = gender;
        var faces = new[] { Part(gender, "face", Prefab(g + "_face0", new[] { "DALRAZO/MHFSkin_G", "DALRAZO/MHFEye_G", "DALRAZO/MHFEyeGlint_G" })) };
        var hairs = new AvatarPart[2];
        for (int i = 0; i < 2; i++)
        {
            string[] hair = { "DALRAZO/DALRAZOHair_G" };
            // Hair parts carry no Prefab of their own but two HairPrefabs, a plain one and a _hat
            // one, each with Hair, Hair_L and Hair_R bones.
            hairs[i] = Part(gender, "hair", null,
                Prefab(g + "_hair" + i, hair, "Hair", "-Hair_L", "-Hair_R"),
                Prefab(g + "_hair" + i + "_hat", hair, "Hair", "-Hair_L", "-Hair_R"));
            hairs[i].name = g + "_hair" + i;
        }
        var inners = new AvatarPart[2];
        for (int i = 0; i < 2; i++)
            inners[i] = Part(gender, "inner", Prefab(g + "_inner" + i, new[] { "DALRAZO/MHFIllum_G", "DALRAZO/MHFSkin_G" }));
        // The list has three part lists, face, hair and inner; bodies come only from the wholebody
        // sets below.
        list.Parts = new[] { PartList("face", faces), PartList("hair", hairs), PartList("inner", inners) };
        // One set group of type wholebody with two sets, each holding one body part that uses the
        // skin shader.
        var sets = ScriptableObject.CreateInstance<AvatarPartList_Set>();
        sets.SetType = "wholebody";
        sets.SetList = new AvatarPartSet[2];
        for (int i = 0; i < 2; i++)
        {
            var set = ScriptableObject.CreateInstance<AvatarPartSet>();
            set.Gender = gender;
            set.SetType = "wholebody";
            set.Icon = Icon();
            set.Parts = new[] { Part(gender, "body", Prefab(g + "_body" + i, skin)) };
            sets.SetList[i] = set;
        }
        list.Sets = new[] { sets };

        var tattoos = ScriptableObject.CreateInstance<TattooList>();
        tattoos.Gender = gender;
        tattoos.Tattoos = new Tattoo[2];
        for (int i = 0; i < 2; i++)
        {
            var t = ScriptableObject.CreateInstance<Tattoo>();
            t.name = g + "_tattoo" + i;
            t.Gender = gender;
            t.Icon = Icon();
            // Tattoo 0 is left without a Diffuse texture and tattoo 1 gets a 4 by 4 one, so the
            // two differ in whether a texture is set.
            if (i > 0) t.Diffuse = new Texture2D(4, 4);
            tattoos.Tattoos[i] = t;
        }
        // Everything built here reaches the collector only through these fields, which the Male
        // and Female properties of Scene read back.
        if (gender == AvatarGender.Male)
        {
            Collector.MaleAvatar = assembler;
            Collector.MaleCustomizer = face;
            Collector.AvatarPartList_Male = list;
            Collector.TattooList_Male = tattoos;
        }
        else
        {
            Collector.FemaleAvatar = assembler;
            Collector.FemaleCustomizer = face;
            Collector.AvatarPartList_Female = list;
            Collector.TattooList_Female = tattoos;
        }
    }

    static AvatarPartList_Part PartList(string name, AvatarPart[] parts)
    {
        var list = ScriptableObject.CreateInstance<AvatarPartList_Part>();
        list.PartName = name;
        list.PartList = parts;
        return list;
    }

    /// <summary>A row of the character list: a button with a background image, a shot image and a name.</summary>
    GameObject Row(string name)
    {
        var row = Ui(name, Assets.transform, 300, 100);
        row.AddComponent<Button>();
        row.AddComponent<Image>();
        Widget<Text>("Name", row.transform);
        Widget<Image>("Shot", row.transform);
        return row;
    }

    /// <summary>
    /// Every button gets an Image; a null onClick leaves it without listeners, as with the share
    /// targets, which add theirs afterwards.
    /// </summary>
    static Button Button(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
    {
        var button = Widget<Button>(name, parent);
        button.gameObject.AddComponent<Image>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>Builds the scene with everything inactive, wires it, then activates it.</summary>
    public static Scene Build()
    {
        // Root is made inactive before anything is added, so every object below stays inactive in
        // the hierarchy while its fields are filled, until Root is activated at the end.
        var s = new Scene();
        s.Root = Make("Scene", null);
        s.Root.SetActive(false);
        s.Assets = Make("Assets", s.Root.transform);
        s.Assets.SetActive(false);

        var c = s.Collector = Make("ParameterCollector", s.Root.transform).AddComponent<ParameterCollector>();
        // One profile asset is shared by both avatars.
        var profile = Profile();
        s.Avatar(AvatarGender.Male, profile);
        s.Avatar(AvatarGender.Female, profile);

        // With the 640 by 360 screen that Program sets, the canvas is 640 by 360 and cx is 320.
        var canvas = Ui("Canvas", s.Root.transform, Screen.width, Screen.height);
        s.Canvas = (RectTransform)canvas.transform;
        s.Canvas.pivot = Vector2.zero;
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<GraphicRaycaster>();
        // Tap reads EventSystem.current, so the scene gets one event system.
        Make("EventSystem", s.Root.transform).AddComponent<EventSystem>();
        float cx = Screen.width / 2f;

        s.EditScreen = Ui("Screen_Edit", s.Canvas, Screen.width, Screen.height);
        s.EditScreen.SetActive(false);
        ScrollSelectorItem hairItem, tattooItem;
        s.HairScroll = Carousel("HairScroll", s.EditScreen.transform, cx, 200, out hairItem);
        s.HairPicker = s.HairScroll.gameObject.AddComponent<AvatarPartSelector>();
        s.HairPicker.ParamCollector = c;
        s.HairPicker.ParamPath = "/Hair/HairIndex";
        s.HairPicker.AvatarType = "hair";
        s.HairPicker.Scroll = s.HairScroll;
        s.HairPicker.ItemTemplate = hairItem;
        // Each picker listens only to the onIndexConfirmed event of its carousel, not to
        // onIndexChanged.
        s.HairScroll.onIndexConfirmed.AddListener(s.HairPicker.OnIndexChanged);
        s.TattooScroll = Carousel("TattooScroll", s.EditScreen.transform, cx, 80, out tattooItem);
        s.TattooPicker = s.TattooScroll.gameObject.AddComponent<TattooSelector>();
        s.TattooPicker.ParamCollector = c;
        s.TattooPicker.Scroll = s.TattooScroll;
        // The tattoo picker takes the template's GameObject, while the hair picker takes the item
        // component itself.
        s.TattooPicker.ItemTemplate = tattooItem.gameObject;
        s.TattooScroll.onIndexConfirmed.AddListener(s.TattooPicker.OnIndexChanged);

        var webView = Make("WebView", s.Root.transform);
        s.WebView = webView.AddComponent<SampleWebView>();
        s.Extend = Make("ExtendManager", s.Root.transform).AddComponent<ExtendManager>();
        s.SharePanel = Ui("SharePanel", s.Canvas, 300, 200, cx, 200);
        s.SharePanel.SetActive(false);
        s.Extend.ParamCollector = c;
        s.Extend.webView = s.WebView;
        s.Extend.sharePanel = s.SharePanel;
        // Makes the Target1 and Target2 buttons; each TargetShare holds its number and the
        // ExtendManager, and its button calls share.
        for (int t = 1; t <= 2; t++)
        {
            var target = Button("Target" + t, s.SharePanel.transform, null).gameObject.AddComponent<TargetShare>();
            target.target = t;
            target.em = s.Extend;
            target.GetComponent<Button>().onClick.AddListener(target.share);
        }

        s.ConfirmScreen = Ui("Screen_Confirm", s.Canvas, Screen.width, Screen.height);
        s.ConfirmScreen.SetActive(false);
        var confirm = s.Confirm = s.ConfirmScreen.AddComponent<CharacterCreationConfirmHandler>();
        confirm.ParamCollector = c;
        confirm.em = s.Extend;
        confirm.NextScreen = s.EditScreen;
        confirm.NameInputField = Widget<InputField>("NameInput", s.ConfirmScreen.transform, 200, 40);
        // Complete gets OnNameConfirmed through Button and then onCompleteSave, so on a click the
        // two run in that order.
        confirm.completeBtn = Button("Complete", s.ConfirmScreen.transform, confirm.OnNameConfirmed);
        confirm.completeBtn.onClick.AddListener(confirm.onCompleteSave);
        confirm.uploadBtn = Button("Upload", s.ConfirmScreen.transform, s.Extend.uploadClick);
        confirm.shareBtn = Button("Share", s.ConfirmScreen.transform, () => s.SharePanel.SetActive(true));
        confirm.logoutBtn = Button("Logout", s.ConfirmScreen.transform, confirm.onLogout);
        confirm.closeWebViewBtn = Button("CloseWebView", s.ConfirmScreen.transform, confirm.closeWebView);
        // Set once confirm exists: ExtendManager.uploadClick calls ui.openWebView, and confirm in
        // turn holds Extend as em.
        s.Extend.ui = confirm;

        s.ListScreen = Ui("Screen_CharList", s.Canvas, Screen.width, Screen.height);
        s.ListScreen.SetActive(false);
        var loader = s.Loader = s.ListScreen.AddComponent<CharacterParamLoader>();
        ScrollSelectorItem listItem;
        s.ListScroll = Carousel("CharScroll", s.ListScreen.transform, cx, 200, out listItem);
        loader.ParamCollector = c;
        // Both templates are rows made under Assets, not under the list screen.
        loader.ButtonTemplate = s.Row("CharButton");
        loader.NewCharTemplate = s.Row("NewCharButton");
        loader.LayoutRect = (RectTransform)Ui("Layout", s.ListScreen.transform, 300, 500).transform;
        loader.NextScreen = s.EditScreen;
        loader.uploadScreen = s.ConfirmScreen;
        loader.ex = s.Extend;
        loader.texttext = Widget<Text>("Count", s.ListScreen.transform);
        loader.uploadBtn = Button("Upload", s.ListScreen.transform, loader.uploadClick).gameObject;
        loader.editBtn = Button("Edit", s.ListScreen.transform, loader.editClick).gameObject;
        loader.sbnewBtn = Button("New", s.ListScreen.transform, loader.newClick).gameObject;
        loader.temp = Ui("Selection", s.ListScreen.transform, 100, 100);
        loader.Scroll = s.ListScroll;
        loader.ItemTemplate = listItem;
        // The new-character item template is made as a child of the list carousel, inactive, after
        // ItemSample.
        loader.newItemTemplate = Item("NewItemSample", s.ListScroll.transform);
        s.ListScroll.onIndexConfirmed.AddListener(loader.OnIndexChanged);
        // Unlike the hair and tattoo carousels, the list carousel sends both onIndexConfirmed and
        // onIndexChanged to the loader.
        s.ListScroll.onIndexChanged.AddListener(loader.OnIndexChanged);

        // Root comes on first and then ListScreen; EditScreen, ConfirmScreen, SharePanel and
        // Assets stay inactive.
        s.Root.SetActive(true);
        s.ListScreen.SetActive(true);
        return s;
    }

    /// <summary>A tap on a carousel item, sent as the event system would.</summary>
    public static void Tap(Selectable scroll, Component item)
    {
        // The pointer sits at the item's world position; the scene's GraphicRaycaster fills hits,
        // and the last hit becomes both the press and the current raycast, or an empty result when
        // nothing is hit.
        var data = new PointerEventData(EventSystem.current);
        data.position = item.transform.position;
        var hits = new List<RaycastResult>();
        Object.FindObjectOfType<GraphicRaycaster>().Raycast(data, hits);
        data.pointerPressRaycast = data.pointerCurrentRaycast = hits.Count > 0 ? hits[hits.Count - 1] : new RaycastResult();
        // Down and then up on the same data, with no move between them, as a tap without a drag.
        scroll.OnPointerDown(data);
        scroll.OnPointerUp(data);
    }
}
