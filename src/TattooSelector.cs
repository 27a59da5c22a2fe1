/*
 * Fills a ScrollSelector with one item per tattoo whenever the object is enabled and removes those
 * items when it is disabled. OnEnable initializes the ParameterCollector, clones ItemTemplate per
 * tattoo with its icon, then selects the stored /Face/TattooIndex, writing 0 first if none exists.
 * OnIndexChanged writes each new choice back to that parameter. OnDisable destroys every sibling
 * of the template, so the next enable rebuilds the list from the current tattoo data.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TattooSelector : MonoBehaviour {
    public ParameterCollector ParamCollector;
    public ScrollSelector Scroll;
    public GameObject ItemTemplate;


    private void InitTattoos()
    {
        var tattooList = ParamCollector.TattooList;

        var itemParent = ItemTemplate.transform.parent;
        // Each clone is named with the template name plus its index. The icon goes to every
        // descendant Image named AvatarIcon, inactive ones included.
        for(int index = 0; index < tattooList.Tattoos.Length;index++)
        {
            var tattoo = tattooList.Tattoos[index];
            GameObject itemInstance = UnityEngine.Object.Instantiate(ItemTemplate);
            itemInstance.name = ItemTemplate.gameObject.name + index.ToString();
            (itemInstance.transform as RectTransform).SetParent(itemParent);

            var item = itemInstance.GetComponent<ScrollSelectorItem>();

            foreach (Image image in item.GetComponentsInChildren<Image>(true))
            {
                if(image.gameObject.name == "AvatarIcon")
                {
                    image.sprite = tattoo.Icon;
                }
            }
            item.gameObject.SetActive(true);
            Scroll.Items.Add(itemInstance.GetComponent<ScrollSelectorItem>());   
        }
        Scroll.UpdateItems();

    }

    void OnEnable()
    {
        // Initialize runs before TattooList and the stored index are read.
        ParamCollector.Initialize();
        InitTattoos();

        var index = ParamCollector.GetParam("/Face/TattooIndex");
        if(index == null)
        {
            ParamCollector.SetParam("/Face/TattooIndex", 0);
            Scroll.SelectIndex(0, true);
        }
        else
        {
            // Unboxes the stored parameter as an int.
            Scroll.SelectIndex((int)index, true);
        }
    }

    void OnDisable()
    {
        // remove cls
        Transform itemParent = ItemTemplate.transform.parent;
        // Children are gathered first and destroyed afterwards, so removals do not shift indices
        // inside the loop.
        var cache = new List<GameObject>();
        for (int i = 0; i < itemParent.childCount; i++)
        {
            var child = itemParent.GetChild(i);
            if (child.gameObject == ItemTemplate.gameObject)
            {
                continue;
            }
            cache.Add(child.gameObject);
        }

        foreach(GameObject go in cache)
        {
            Scroll.Items.Remove(go.GetComponent<ScrollSelectorItem>());
            // DestroyImmediate removes the objects at once, so the following UpdateItems no longer
            // sees them.
            DestroyImmediate(go.gameObject);
        }

        Scroll.UpdateItems();
    }

    public void OnIndexChanged(int index)
    {
        ParamCollector.SetParam("/Face/TattooIndex", index);
    }
}
