/*
 * Fills a swatch list with colour toggles and raises onColorChanged with the colour of the toggle
 * that is on. A static flag, set in Start and read in Update, triggers one build of the swatches.
 * Every list builds on it; LateUpdate clears it after all lists have read it.
 * The grandparent or great-grandparent object's name decides whether eye, hair or clothing colours
 * are used. CurrentWhole.currentWhole picks the hair table: 0 uses MaleHair and any other value
 * uses FemaleHair. Eye and clothing colours are the same for both values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ColorListControl : MonoBehaviour
{
    public ColorItem ItemTemplate;
    public ToggleGroup tg;

    [SerializeField]
    [Space(6)]
    private ColorListEvent m_onColorChanged = new ColorListEvent();


    /// <summary>
    /// Shared by every ColorListControl. Any Start sets it to 1, every Update that sees 1 builds
    /// its swatches, and LateUpdate sets it back to 0.
    /// </summary>
    public static int update = 0;

    Color[] colorArrayValue_FemaleHair = new Color[]
      {
            new Color(0.3529412f, 0.25490198f, 0.3372549f),
            new Color(0.1254902f, 0.08627451f, 0.08235294f),
            new Color(0.6509804f, 0.5058824f, 0.25882354f),
            new Color(0.23921569f, 0.4392157f, 0.44705883f),
            new Color(0.19607843f, 0.34509805f, 0.44705883f),
            new Color(0.31764707f, 0.22745098f, 0.10980392f),
            new Color(0.31764707f, 0.10980392f, 0.10980392f),
      };

    Color[] colorArrayValue_MaleHair = new Color[]
        {
            new Color(0.42352942f, 0.25490198f, 0.4392157f),
            new Color(0.4392157f, 0.17254902f, 0.21176471f),
            new Color(0.49411765f, 0.34117648f, 0.21176471f),
            new Color(0.15686275f, 0.34117648f, 0.32156864f),
            new Color(0.16862746f, 0.2509804f, 0.4f),
            new Color(0.16078432f, 0.14509805f, 0.12156863f),
            new Color(0.52156866f, 0.5019608f, 0.4117647f),
        };

    Color[] colorArrayValue_Clothes = new Color[]
        {
            new Color(0.42352942f, 0.25490198f, 0.4392157f),
            new Color(1f, 1f, 1f),
            new Color(0.7254902f, 0.3019608f, 0.3529412f),
            new Color(0.76862746f, 0.6392157f, 0.24313726f),
            new Color(0.4862745f, 0.6745098f, 0.33333334f),
            new Color(0.31764707f, 0.7137255f, 0.75686276f),
            new Color(0.6901961f, 0.31764707f, 0.75686276f),
            new Color(0.34509805f, 0.3529412f, 0.3529412f),
            new Color(0.18431373f, 0.58431375f, 0.48235294f),
            new Color(0.81960785f, 0.46666667f, 0.29411766f),
        };

    Color[] colorArrayValue_Eye = new Color[]
        {
            new Color(0.48235294f, 0.44313726f, 0.3764706f),
            new Color(0.35686275f, 0.5058824f, 0.5764706f),
            new Color(0.48235294f, 0.8156863f, 0.11764706f),
            new Color(0.84705883f, 0.37254903f, 0.08627451f),
            new Color(0.050980393f, 0.88235295f, 0.38431373f),
            new Color(0.7254902f, 0.9843137f, 0.827451f),
            new Color(0.41960785f, 0.35686275f, 0.9843137f),
            new Color(0.78039217f, 0.11764706f, 0.8352941f),
            new Color(0.88235295f, 0.07450981f, 0.25882354f),
            new Color(0.05490196f, 0.5137255f, 0.34117648f),

        };
    public ColorListEvent onColorChanged
    {
        get { return m_onColorChanged; }
        set { m_onColorChanged = value; }
    }
    // Use this for initialization
    void Start()
    {
        update = 1;
    }
    /// <summary>
    /// Hooked to every swatch toggle, so it runs on both on and off changes. It reports the colour
    /// of each active toggle in the group that is currently on.
    /// </summary>
    void onToggleSelected(bool check)
    {
        foreach (var toggle in tg.ActiveToggles())
        {
            if (toggle.isOn)
                m_onColorChanged.Invoke(toggle.GetComponent<ColorItem>().color);
        }
    }
    // Update is called once per frame
    void Update()
    {
        // Swatches are built here, one frame after Start, and not in Start itself.
        if (update == 1)
        {
            UpdateItem();
        }
    }
    void LateUpdate()
    {
        update = 0;
    }
    /// <summary>
    /// Each branch clones ItemTemplate under the template's own parent, once per colour. It resets
    /// the clone's scale to 1 and wires the clone's Toggle to onToggleSelected. One call removes the
    /// swatches an earlier call added and adds a swatch for every colour in each table whose name
    /// test matches.
    /// </summary>
    void UpdateItem()
    {
        Transform itemParent = ItemTemplate.transform.parent;
        for (int i = 0; i < itemParent.childCount; i++)
            if (itemParent.GetChild(i).name == ItemTemplate.gameObject.name + 11)
                Destroy(itemParent.GetChild(i).gameObject);
        if (CurrentWhole.currentWhole == 0)
        {
            // Eye colours are chosen by the grandparent's name.
            if (base.transform.parent.parent.name.Equals("eyeColorPicker"))
            {
                for (int i = 0; i < colorArrayValue_Eye.Length; i++)
                {
                    var mObj = Instantiate(ItemTemplate.gameObject);
                    mObj.name = ItemTemplate.gameObject.name + 11;
                    (mObj.transform as RectTransform).SetParent(itemParent);
                    mObj.transform.localScale = Vector3.one;
                    var item = mObj.GetComponent<ColorItem>();
                    item.color = colorArrayValue_Eye[i];

                    mObj.gameObject.SetActive(true);
                    mObj.GetComponent<Toggle>().onValueChanged.AddListener(onToggleSelected);
                }
            }
            // Hair and clothing colours are chosen by the great-grandparent's name.
            if (base.transform.parent.parent.parent.name.Equals("Screen_HairStyle"))
            {
                for (int i = 0; i < colorArrayValue_MaleHair.Length; i++)
                {
                    var mObj = Instantiate(ItemTemplate.gameObject);
                    mObj.name = ItemTemplate.gameObject.name + 11;
                    (mObj.transform as RectTransform).SetParent(itemParent);
                    mObj.transform.localScale = Vector3.one;
                    var item = mObj.GetComponent<ColorItem>();
                    item.color = colorArrayValue_MaleHair[i];

                    mObj.gameObject.SetActive(true);
                    mObj.GetComponent<Toggle>().onValueChanged.AddListener(onToggleSelected);

                }
            }
            if (base.transform.parent.parent.parent.name.Equals("Screen_Underwear"))
            {
                for (int i = 0; i < colorArrayValue_Clothes.Length; i++)
                {
                    var mObj = Instantiate(ItemTemplate.gameObject);
                    mObj.name = ItemTemplate.gameObject.name + 11;
                    (mObj.transform as RectTransform).SetParent(itemParent);
                    mObj.transform.localScale = Vector3.one;
                    var item = mObj.GetComponent<ColorItem>();
                    item.color = colorArrayValue_Clothes[i];

                    mObj.gameObject.SetActive(true);
                    mObj.GetComponent<Toggle>().onValueChanged.AddListener(onToggleSelected);
                }
            }
        }
        else
        {
            if (base.transform.parent.parent.name.Equals("eyeColorPicker"))
            {
                for (int i = 0; i < colorArrayValue_Eye.Length; i++)
                {
                    var mObj = Instantiate(ItemTemplate.gameObject);
                    mObj.name = ItemTemplate.gameObject.name + 11;
                    (mObj.transform as RectTransform).SetParent(itemParent);
                    mObj.transform.localScale = Vector3.one;
                    var item = mObj.GetComponent<ColorItem>();
                    item.color = colorArrayValue_Eye[i];

                    mObj.gameObject.SetActive(true);
                    mObj.GetComponent<Toggle>().onValueChanged.AddListener(onToggleSelected);
                }
            }
            if (base.transform.parent.parent.parent.name.Equals("Screen_HairStyle"))
            {
                for (int i = 0; i < colorArrayValue_FemaleHair.Length; i++)
                {
                    var mObj = Instantiate(ItemTemplate.gameObject);
                    mObj.name = ItemTemplate.gameObject.name + 11;
                    (mObj.transform as RectTransform).SetParent(itemParent);
                    mObj.transform.localScale = Vector3.one;
                    var item = mObj.GetComponent<ColorItem>();
                    item.color = colorArrayValue_FemaleHair[i];

                    mObj.gameObject.SetActive(true);
                    mObj.GetComponent<Toggle>().onValueChanged.AddListener(onToggleSelected);

                }
            }
            if (base.transform.parent.parent.parent.name.Equals("Screen_Underwear"))
            {
                for (int i = 0; i < colorArrayValue_Clothes.Length; i++)
                {
                    var mObj = Instantiate(ItemTemplate.gameObject);
                    mObj.name = ItemTemplate.gameObject.name + 11;
                    (mObj.transform as RectTransform).SetParent(itemParent);
                    mObj.transform.localScale = Vector3.one;
                    var item = mObj.GetComponent<ColorItem>();
                    item.color = colorArrayValue_Clothes[i];

                    mObj.gameObject.SetActive(true);
                    mObj.GetComponent<Toggle>().onValueChanged.AddListener(onToggleSelected);
                }
            }
        }
    }


    [Serializable]
    public class ColorListEvent : UnityEvent<Color>
    {
    }
}
