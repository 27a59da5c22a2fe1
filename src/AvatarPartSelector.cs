/*
 * Fills a scroll selector with one item per part or part set of the type named by AvatarType, and
 * keeps the selected index in ParamCollector under ParamPath. OnEnable builds items by cloning
 * ItemTemplate beside it and restores the stored selection. OnDisable destroys every sibling of
 * the template and unregisters it, so each enable starts from the template alone. OnIndexChanged
 * writes the chosen index back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AvatarPartSelector : MonoBehaviour {
    public ParameterCollector ParamCollector;
    public string ParamPath;

    [Space(6)]
    public string AvatarType;
    public bool InnerSets;

    [Space(6)]
    public ScrollSelector Scroll;
    public ScrollSelectorItem ItemTemplate;

    /// <summary>
    /// Clones are parented next to the template and activated explicitly. Only child images named
    /// AvatarIcon get the part's icon, inactive ones included.
    /// </summary>
    private void InitParts(AvatarPartList_Part part)
    {
        Transform tempParent = ItemTemplate.transform.parent;
        for (int i = 0; i < part.PartList.Length; i++)
        {
            AvatarPart item = part.PartList[i];
            GameObject go = GameObject.Instantiate(ItemTemplate.gameObject);
            go.name = ItemTemplate.gameObject.name + i.ToString();
            (go.transform as RectTransform).SetParent(tempParent);
            var itemcomp = go.GetComponent<ScrollSelectorItem>();

            foreach (Image cImage in itemcomp.GetComponentsInChildren<Image>(true))
            {
                if (cImage.gameObject.name == "AvatarIcon")
                {
                    cImage.sprite = item.Icon;
                }
            }
            
            itemcomp.gameObject.SetActive(true);
            Scroll.Items.Add(go.GetComponent<ScrollSelectorItem>());
        }

        Scroll.UpdateItems();
    }

    /// <summary>
    /// Same as InitParts, but reads icons from part sets.
    /// </summary>
    private void InitSets(AvatarPartList_Set set)
    {
        Transform tempParent = ItemTemplate.transform.parent;
        for (int i = 0; i < set.SetList.Length; i++)
        {
            AvatarPartSet item = set.SetList[i];
            GameObject go = GameObject.Instantiate(ItemTemplate.gameObject);
            go.name = ItemTemplate.gameObject.name + i.ToString();
            (go.transform as RectTransform).SetParent(tempParent);
            var itemcomp = go.GetComponent<ScrollSelectorItem>();

            foreach (Image cImage in itemcomp.GetComponentsInChildren<Image>(true))
            {
                if (cImage.gameObject.name == "AvatarIcon")
                {
                    cImage.sprite = item.Icon;
                }
            }

            itemcomp.gameObject.SetActive(true);
            Scroll.Items.Add(go.GetComponent<ScrollSelectorItem>());
        }

        Scroll.UpdateItems();
    }

    void OnEnable()
    {
        ParamCollector.Initialize();
        AvatarPartList partList = ParamCollector.AvatarPartList;

        AvatarPartList_Part partObject = null;
        // A part list and a set list may share the name; the part list then wins and the set is
        // ignored.
        foreach (AvatarPartList_Part part in partList.Parts)
        {
            if (part.PartName == AvatarType)
            {
                partObject = part;
                break;
            }
        }

        AvatarPartList_Set setObject = null;
        foreach (AvatarPartList_Set set in partList.Sets)
        {
            if (set.SetType == AvatarType)
            {
                setObject = set;
                break;
            }
        }

        if (partObject != null)
        {
            this.InitParts(partObject);

        }
        else if (setObject != null)
        {
            this.InitSets(setObject);
        }

        // A missing index is stored as 0 first; a stored value must be a boxed int for the cast
        // below.
        object partIndexObj = ParamCollector.GetParam(ParamPath);
        if (partIndexObj == null)
        {
            ParamCollector.SetParam(ParamPath, 0);
            Scroll.SelectIndex(0, true);
        }
        else
        {
            Scroll.SelectIndex((int)partIndexObj, true);
        }
    }

    void OnDisable()
    {
        Transform tempParent = ItemTemplate.transform.parent;
        List<GameObject> gameObjectToDestroy = new List<GameObject>();
        // Children are collected before destroying so the loop does not walk a list that shrinks
        // under it.
        for (int i = 0; i < tempParent.childCount; i++)
        {
            Transform item = tempParent.GetChild(i);

            if (item.gameObject == ItemTemplate.gameObject)
                continue;

            gameObjectToDestroy.Add(item.gameObject);
        }

        foreach (GameObject go in gameObjectToDestroy)
        {
            // Removing from Scroll.Items first keeps the selector from holding destroyed items.
            Scroll.Items.Remove(go.GetComponent<ScrollSelectorItem>());
            DestroyImmediate(go.gameObject);
        }

        Scroll.UpdateItems();
    }

    /// <summary>
    /// Only stores the index; the items are not rebuilt.
    /// </summary>
    public void OnIndexChanged(int index)
    {
        ParamCollector.SetParam(ParamPath, index);
    }
}
