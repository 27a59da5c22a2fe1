/*
 * A horizontal carousel built on Selectable. Items sit in a row, and the row slides so that the
 * selected item's center lands at this object's local x of 0; taps and drags change the selection.
 * OnItemsChanged measures every item into itemLefts, itemWidths and itemCenters, which the layout,
 * hit-test and drag code all index by position, so it must run again (through Start or
 * UpdateItems) after Items changes. Each Update either eases currentCenter toward the selected
 * item or, during a drag, shows a resisted offset, and then applies optional size and transparency
 * falloff. A drag fires onIndexChanged whenever the nearest item changes and onIndexConfirmed on
 * release, while a tap confirms directly.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class ScrollSelector : Selectable, IPointerDownHandler, IPointerUpHandler,
    IDragHandler, IBeginDragHandler, IEndDragHandler {

    [Serializable]
    public class ScrollSelectEvent : UnityEvent<int> 
    {
    }

    public bool bIsDoubleCheck;

    /// <summary>
    /// Order matters, because the measured arrays and SelectedIndex are positions in this list.
    /// </summary>
    public List<ScrollSelectorItem> Items;

    private float totalWidth = 0;
    public float ItemPadding = 8f;

    private float[] itemCenters = null;
    private float[] itemLefts = null;
    private float[] itemWidths = null;

    /// <summary>
    /// The row-space x shown at this object's local x of 0; each item is placed at its own center
    /// minus this value.
    /// </summary>
    private float currentCenter = 0;
    /// <summary>
    /// Velocity carried between SmoothDamp calls. It is reset to 0 whenever easing has to start
    /// from rest.
    /// </summary>
    private float currentCenterDeri = 0;

    [Space(6.0f)]
    public bool EnableSizeFalloff = false;
    /// <summary>
    /// The default curve stays at 1 across its whole range, so turning falloff on with it keeps
    /// every item at full scale.
    /// </summary>
    public AnimationCurve SizeFalloffCurve = AnimationCurve.Linear(0,1,1,1);

    [Space(6.0f)]
    public bool EnableColorGradient = false;
    public Gradient ColorGradient = new Gradient();
    [SerializeField]
    [Space(6.0f)]
    private ScrollSelectEvent m_onIndexChanged;
    [SerializeField]
    private ScrollSelectEvent m_onIndexConfirmed;

    private int _SelectedIndex = -1;
    public int SelectedIndex {
        get { return _SelectedIndex; }
        set {
            _SelectedIndex = value; 
        }
    }

    public ScrollSelectEvent onIndexChanged {
        get { return m_onIndexChanged; }
        set { m_onIndexChanged = value; }
    }

    public ScrollSelectEvent onIndexConfirmed {
        get { return m_onIndexConfirmed; }
        set { m_onIndexConfirmed = value; }
    }

    /// <summary>
    /// An index out of range, including -1, is ignored and fires nothing. Otherwise each item's
    /// selected visual is switched and exactly one of the two events fires.
    /// </summary>
    public void SelectIndex(int index, bool confirmed) {
        if (index >= Items.Count || index < 0) return;

        SelectedIndex = index;
        for (int i = 0; i < Items.Count; ++i) Items[i].SetEnabled(i == index);

        // Generate callbacks
        if (confirmed)
            onIndexConfirmed.Invoke(SelectedIndex);
        else
            onIndexChanged.Invoke(SelectedIndex);
    }

    public void OnDrag(PointerEventData eventData) {
        // Converts the pointer to this object's local space, the same space startDragX was
        // recorded in.
        float mouseX = transform.worldToLocalMatrix.MultiplyPoint(eventData.position).x;
        // Moving the pointer left raises currentCenter, which shifts the row left. For example,
        // starting at center 50 and dragging 70 units left gives 120.
        float diffMouseX = startDragX - mouseX;
        currentCenter = startDragCenter + diffMouseX;
        dragLastCenter = currentCenter;

        // Calculate the current index
        int res = -1;
        if (Items.Count > 0) {
            // minDiff starts at totalWidth, so if every center is at least that far away, res
            // stays -1 and SelectIndex ignores it, keeping the old selection. Example: with
            // centers 50 and 168, a center of 120 lies 70 and 48 away, so index 1 is chosen.
            float minDiff = totalWidth;
            for (int i = 0; i < Items.Count; ++i) {
                float diff = Mathf.Abs(itemCenters[i] - currentCenter);
                if (diff < minDiff) {
                    minDiff = diff;
                    res = i;
                }
            }
        }

        // Not confirmed here; confirmation happens once, in OnEndDrag. Only a new nearest item is
        // reported.
        if (res != SelectedIndex)
            SelectIndex(res, false);
    }

    private bool dragging = false;
    private float startDragX = 0;
    private float startDragCenter = 0;
    private float dragLastCenter = 0;
    /// <summary>
    /// Where the row is actually drawn during a drag. It lags behind currentCenter and becomes
    /// currentCenter when the drag ends.
    /// </summary>
    private float dragCurrentCenter = 0;

    public void OnBeginDrag(PointerEventData eventData) {
        dragging = true;
        startDragX = transform.worldToLocalMatrix.MultiplyPoint(eventData.position).x;
        startDragCenter = currentCenter;
        // Cleared so the easing that follows the drag starts from rest.
        currentCenterDeri = 0;
    }

    public void OnEndDrag(PointerEventData eventData) {
        dragging = false;
        // Easing picks up from the position actually on screen, so the row does not jump when the
        // drag ends.
        currentCenter = dragCurrentCenter;

        // Fires with whatever index the drag last selected, even if that is the same item that was
        // selected before the drag.
        onIndexConfirmed.Invoke(SelectedIndex);
    }

    private int clickingIndex = -1;

    public override void OnPointerDown(PointerEventData eventData) {
        base.OnPointerDown(eventData);

        Debug.Log("DEVIL : pointer Press" + eventData.pointerPressRaycast.gameObject.name);
        // Stored so OnPointerUp can count the press as a tap only when the release lands on the
        // same item.
        clickingIndex = GetPointingIndex(eventData.position);

        // When set, the name-based lookup replaces the geometric result entirely, even if the
        // geometric lookup found an item.
        if (bIsDoubleCheck)
        {
            clickingIndex = DoubleCheckPointingIndex(eventData);
        }

        Debug.Log("DEVIL : pointer down!");
    }

    public override void OnPointerUp(PointerEventData eventData) {
        // No tap selection happens while a drag is in progress. To confirm, the release must find
        // the same index as the press, and that index must not be -1.
        if (!dragging) {
            int index = GetPointingIndex(eventData.position);

            if (bIsDoubleCheck)
            {
                index = DoubleCheckPointingIndex(eventData);
            }

            if (clickingIndex != -1 && clickingIndex == index) {
                SelectIndex(index, true);
            }
        }
        base.OnPointerUp(eventData);
    }

    public void UpdateItems() {
        OnItemsChanged();
    }

    private int GetPointingIndex(Vector2 position) 
    {
        Debug.Log("DEVIL : <-----GetPointingIndex : position.X = " + position.x);

        // Uses the same geometry as UpdateItemLayout: item i covers local x from its itemLeft
        // minus currentCenter to that value plus its width, with both edges excluded. Example:
        // with currentCenter 50, the first item (left 0, width 100) covers -50 to 50, so a tap at
        // local x 10 hits it.
        Vector2 localPos = (transform as RectTransform).worldToLocalMatrix.MultiplyPoint(position);

        Debug.Log("DEVIL : ----->GetPointingIndex : localPos.X = " + localPos.x);
        Debug.Log("DEVIL : ----->GetPointingIndex : position.X = " + position.x);

        for (int i = 0; i < Items.Count; ++i) 
        {
            float itemLeft = itemLefts[i];
            float itemWidth = itemWidths[i];

            Debug.Log("DEVIL : ----->GetPointingIndex : itemLeft = " + itemLeft);
            Debug.Log("DEVIL : ----->GetPointingIndex : itemWidth = " + itemWidth);
            Debug.Log("DEVIL : ----->GetPointingIndex : currentCenter = " + currentCenter);

            float left = itemLeft - currentCenter;
            float right = left + itemWidth;

            Debug.Log("DEVIL : ----->GetPointingIndex : left = " + left);
            Debug.Log("DEVIL : ----->GetPointingIndex : right = " + right);

            if (left < localPos.x && localPos.x < right) 
            {
                Debug.Log("DEVIL : THE ITEM IS SELECTED!");

                return i;
            }
        }

        if (bIsDoubleCheck)
        {
            Debug.Log("DEVIL : ----->GetPointingIndex transform: x = " + transform.localPosition.x);
            Debug.Log("DEVIL : ----->GetPointingIndex transform: y = " + transform.localPosition.y);
            Debug.Log("DEVIL : ----->GetPointingIndex transform: z = " + transform.localPosition.z);
        }

        return -1;
    }

    private int DoubleCheckPointingIndex(PointerEventData eventData) 
    {
        int maxCount = 10;

        if (bIsDoubleCheck)
        {
            // Compares the name of the hit object's grandparent with "ItemSample0" through
            // "ItemSample9" and returns the number that matches. This expects items to carry those
            // names and the hit object to sit two levels below its item; anything else returns -1.
            // The current raycast is the press on pointer down and the release on pointer up.
            GameObject hitObject = eventData.pointerCurrentRaycast.gameObject;

            if (hitObject != null && hitObject.transform.parent != null && hitObject.transform.parent.parent != null)
            {
                for (int i = 0; i < maxCount; i++)
                {
                    string ItemName = "ItemSample" + i;

                    Debug.Log("DEVIL : DoubleCheckPointingIndex" + hitObject.transform.parent.parent.gameObject.name);

                    if (hitObject.transform.parent.parent.gameObject.name == ItemName)
                    {
                        return i;
                    }
                }
            }
        }

        return -1;
    }

    private void OnItemsChanged() {
        if (Items.Count == 0) {
            SelectedIndex = -1;
        } else {
            // Keeps the previous selection where it can; an index beyond the new end moves back to
            // the last item.
            SelectedIndex = Mathf.Clamp(SelectedIndex, 0, Items.Count - 1);
        }


        itemCenters = new float[Items.Count];
        itemLefts = new float[Items.Count];
        itemWidths = new float[Items.Count];
        totalWidth = 0;

        // calculate total width
        float cur = 0;
        // GetLocalCorners fills this array, so one array is created and reused for every item.
        Vector3[] corners = { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };

        for (int i = 0; i < Items.Count; ++i) {
            RectTransform item = Items[i].transform as RectTransform;
            // Resetting scale to 1 clears any earlier falloff; UpdateSizeAndColor applies it again
            // on the next Update.
            item.localScale = Vector3.one;

            item.GetLocalCorners(corners);

            float min = Mathf.Min(corners[0].x, corners[1].x, corners[2].x, corners[3].x);
            float max = Mathf.Max(corners[0].x, corners[1].x, corners[2].x, corners[3].x);
            itemWidths[i] = max - min;
            // Items are packed left to right with ItemPadding between neighbours. For example,
            // widths 100 and 120 with padding 8 give lefts 0 and 108, centers 50 and 168, and a
            // totalWidth of 228.
            itemLefts[i] = cur;
            itemCenters[i] = itemLefts[i] + itemWidths[i] / 2;

            totalWidth += itemWidths[i];
            if (i != 0) totalWidth += ItemPadding;

            cur += itemWidths[i] + ItemPadding;

            item.anchorMin = item.anchorMax = new Vector2(0.5f, 0.5f);
        }

        UpdateItemLayout(true);
    }

    protected override void Start () {
        currentCenterDeri = 0;

        OnItemsChanged();

        // OnItemsChanged has already clamped SelectedIndex, so this fires onIndexConfirmed once at
        // startup for the current item. With no items, SelectIndex(-1) fires nothing.
        if (Items.Count > 0 && SelectedIndex == -1) {
            SelectIndex(0, true);
        } else {
            SelectIndex(SelectedIndex, true);
        }

        // Snapping currentCenter to the selection here means the first frame shows the row already
        // in place instead of sliding in.
        if (SelectedIndex != -1) currentCenter = itemCenters[SelectedIndex];

        UpdateItemLayout(true);
    }
	
	void Update () {
        // Handles Items shrinking without a call to UpdateItems; with SelectedIndex at -1,
        // UpdateItemLayout does nothing.
        if (SelectedIndex >= Items.Count || SelectedIndex < 0) SelectedIndex = -1;
        // Lerp toward SelectedIndex
        if (dragging == false) {
            UpdateItemLayout(false);
        } else {
            UpdateDraggingItemLayout();
        }
        UpdateSizeAndColor();
    }

    private void UpdateSizeAndColor() {
        if (!EnableSizeFalloff && !EnableColorGradient) return;

        var rect = (transform as RectTransform).rect;

        for (int i = 0; i < Items.Count; ++i) {
            RectTransform item = Items[i].transform as RectTransform;

            float itemCenter = itemCenters[i];
            float distance = Mathf.Abs(itemCenter - currentCenter);
            // Distance is measured as a fraction of half this selector's width. For example, in a
            // selector 400 wide, an item 100 from currentCenter gets 0.5, and one 200 or more away
            // gets 1.
            float percentage = Mathf.Clamp01(distance / (rect.width / 2.0f));

            if (EnableSizeFalloff) {
                float scale = SizeFalloffCurve.Evaluate(percentage);
                item.localScale = new Vector3(scale, scale, scale);
            }

            if (EnableColorGradient) {
                CanvasGroup group = Items[i].GetComponent<CanvasGroup>();
                // The selected item's alpha is never written here, so it keeps the alpha it
                // already had. Only the gradient's alpha channel is used.
                if (group != null &&  i != SelectedIndex) {
                    Color color = ColorGradient.Evaluate(percentage);
                    group.alpha = color.a;
                }
            }
        }
    }

    private void UpdateDraggingItemLayout() {
        // During a drag the row moves only within half of the selected item's width plus padding,
        // and cubing the offset makes small moves resist. Example: width 120 and padding 8 give a
        // limit of 64. A currentCenter of 136 sits 0.5 of that limit from center 168, which cubes
        // to 0.125, so the row is drawn at 168 - 8 = 160. With no selection there is no row.
        if (SelectedIndex == -1) return;
        float maxDistance = (itemWidths[SelectedIndex] + ItemPadding) / 2.0f;
        float distance = (itemCenters[SelectedIndex] - currentCenter) / maxDistance;

        distance = Mathf.Clamp(distance, -1, 1);
        float weight = Mathf.Sign(distance) * Mathf.Pow(Mathf.Abs(distance), 3);

        dragCurrentCenter = itemCenters[SelectedIndex] - weight * maxDistance;

        for (int i = 0; i < Items.Count; ++i) {
            RectTransform item = Items[i].transform as RectTransform;

            float itemCenter = itemCenters[i];
            Vector3 pos = item.localPosition;
            pos.x = itemCenter - dragCurrentCenter;
            pos.y = 0;
            item.localPosition = pos;
        }
    }

    public void UpdateItemLayout(bool teleport) {
        if (SelectedIndex == -1) return;

        float targetCenter = itemCenters[SelectedIndex];

        // The teleport flag only skips this early return; the center below still moves by
        // SmoothDamp instead of jumping.
        if (targetCenter == currentCenter && !teleport) return;

        // Within 1 unit the center snaps exactly and the velocity resets. This ends the easing, so
        // the equality check above stops later updates.
        if (Mathf.Abs(targetCenter - currentCenter) <= 1) {
            currentCenter = targetCenter;
            currentCenterDeri = 0;
        } else {
            // Uses a smooth time of 0.2 seconds, stepped by the frame time.
            currentCenter = Mathf.SmoothDamp(currentCenter, targetCenter, ref currentCenterDeri, 0.2f);
        }

        for (int i = 0; i < Items.Count; ++i) {
            RectTransform item = Items[i].transform as RectTransform;

            float itemCenter = itemCenters[i];
            Vector3 pos = item.localPosition;
            pos.x = itemCenter - currentCenter;
            pos.y = 0;
            item.localPosition = pos;
        }
    }
}
