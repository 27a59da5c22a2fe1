/*
 * A horizontal scroll picker that lays its items out on a virtual strip and keeps the selected
 * item centred in the container. OnItemsChanged measures each item once and caches its strip left,
 * width and centre; all later layout, hit testing and nearest-item searches read those arrays.
 * Every frame, Update eases currentCenter toward the selected item's centre, or, while dragging,
 * bends the drag position toward that centre. It then places each item at its strip centre minus
 * currentCenter. Clicking fires onIndexConfirmed, and dragging fires onIndexChanged as the nearest
 * item changes. The caches must be rebuilt through UpdateItems whenever Items changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OtherScrollSelector : Selectable, IPointerDownHandler, IPointerUpHandler, IDragHandler, IBeginDragHandler, IEndDragHandler
{
  [System.Serializable]
  public class ScrollSelectEvent : UnityEvent<int>
  {
  }

  public List<ScrollSelectorItem> Items;
  public int SelectedIndex = -1;
  public float ItemPadding = 8f;

  [Space(6)]
  public bool EnableSizeFalloff;
  public AnimationCurve SizeFalloffCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);

  [Space(6)]
  public bool EnableColorGradient;
  public Gradient ColorGradient = new Gradient();

  public ScrollSelectEvent onIndexChanged
  {
    get { return m_onIndexChanged; }
    set { m_onIndexChanged = value; }
  }

  [SerializeField]
  [Space(6)]
  ScrollSelectEvent m_onIndexChanged;

  [SerializeField]
  ScrollSelectEvent m_onIndexConfirmed;
  public ScrollSelectEvent onIndexConfirmed
  {
    get { return m_onIndexConfirmed; }
    set { m_onIndexConfirmed = value; }
  }

  /// <summary>
  /// Out-of-range indexes are ignored with no event. Otherwise only the chosen item gets
  /// SetEnabled(true), and exactly one of the two events fires.
  /// </summary>
  public void SelectIndex(int index, bool confirmed)
  {
    if (index >= Items.Count || index < 0)
      return;
    
    SelectedIndex = index;
    
    for (int i = 0; i < Items.Count; ++i)
      Items[i].SetEnabled(i == index);
    
    if (confirmed)
      onIndexConfirmed.Invoke(SelectedIndex);
    else
      onIndexChanged.Invoke(SelectedIndex);
  }

  public void OnDrag(PointerEventData eventData)
  {
    // The pointer is mapped into the container's local space. Moving right lowers currentCenter,
    // so the strip follows the finger.
    var localPos = transform.worldToLocalMatrix.MultiplyPoint(eventData.position);
    var delta = startDragX - localPos.x;
    currentCenter = startDragCenter + delta;
    dragLastCenter = currentCenter;

    // totalWidth bounds any centre distance within the strip. With no items, nearestIndex stays -1
    // and SelectIndex ignores it.
    var globalNearest = totalWidth;
    var nearestIndex = -1;
    
    for (int i = 0; i < Items.Count; ++i) {
      var dist = Mathf.Abs(itemCenters[i] - currentCenter);
      if (dist < globalNearest) {
        globalNearest = dist;
        nearestIndex = i;
      }
    }
    SelectIndex(nearestIndex, false);
  }

  public void OnBeginDrag(PointerEventData eventData)
  {
    dragging = true;
    var localPos = transform.worldToLocalMatrix.MultiplyPoint(eventData.position);
    startDragX = localPos.x;
    // The drag is measured from where the strip was, and currentCenterDeri is cleared so the
    // SmoothDamp velocity from before the drag doesn't carry over.
    startDragCenter = currentCenter;
    currentCenterDeri = 0;
  }

  public void OnEndDrag(PointerEventData eventData)
  {
    dragging = false;

    // Keeps the eased drag position as the starting point, so the post-drag SmoothDamp continues
    // from where items were drawn.
    currentCenter = dragCurrentCenter;

    onIndexConfirmed.Invoke(SelectedIndex);
  }

  public override void OnPointerDown(PointerEventData eventData)
  {
    base.OnPointerDown(eventData);

    clickingIndex = GetPointingIndex(eventData.position);

    Debug.Log("DEVIL : pointer down!");
  }


  public override void OnPointerUp(PointerEventData eventData)
  {
    // A click counts only if no drag happened and the release lands on the same item as the press.
    if (!dragging)
    {
      var index = GetPointingIndex(eventData.position);
      if (clickingIndex != -1 && clickingIndex == index)
        SelectIndex(index, true);
    }

    base.OnPointerUp(eventData);
  }

  public void UpdateItems()
  {
    OnItemsChanged();
  }

  float totalWidth;
  float[] itemCenters;
  float[] itemLefts;
  float[] itemWidths;

  int clickingIndex = -1;
  
  /// <summary>
  /// Returns the index of the item whose cached span, shifted by currentCenter, contains the local
  /// x, or -1 if none does.
  /// </summary>
  int GetPointingIndex(Vector2 position)
  {
    Debug.Log("DEVIL : <-----GetPointingIndex : position.X = " + position.x);
    var localPos = (transform as RectTransform).worldToLocalMatrix.MultiplyPoint(position);
    Debug.Log("DEVIL : ----->GetPointingIndex : localPos.X = " + localPos.x);
    Debug.Log("DEVIL : ----->GetPointingIndex : position.X = " + position.x);
    Debug.Log("DEVIL : ----->GetPointingIndex : localPos.X = " + transform.localPosition.x);
    Debug.Log("DEVIL : ----->GetPointingIndex : position.Y = " + transform.localPosition.y);
    Debug.Log("DEVIL : ----->GetPointingIndex : localPos.Z = " + transform.localPosition.z);

    for (int i = 0; i < Items.Count; ++i)
    {
      var itemLeft = itemLefts[i];
      var itemWidth = itemWidths[i];

      Debug.Log("DEVIL : ----->GetPointingIndex : itemLeft = " + itemLeft);
      Debug.Log("DEVIL : ----->GetPointingIndex : itemWidth = " + itemWidth);
      Debug.Log("DEVIL : ----->GetPointingIndex : currentCenter = " + currentCenter);

      var left = itemLeft - currentCenter;
      var right = left + itemWidth;

      Debug.Log("DEVIL : ----->GetPointingIndex : left = " + left);
      Debug.Log("DEVIL : ----->GetPointingIndex : right = " + right);
      if (left < localPos.x && localPos.x < right)
      {
        Debug.Log("DEVIL : THE ITEM IS SELECTED!");
        return i;
      }
        
    }
    return -1;
  }

  /// <summary>
  /// Strip example with widths 100 and 60 and padding 8: lefts are 0 and 108, centres are 50 and
  /// 138, and totalWidth is 168, which is the widths plus padding between items only.
  /// </summary>
  void OnItemsChanged()
  {
    if (Items.Count == 0)
      SelectedIndex = -1;
    else
      SelectedIndex = Mathf.Clamp(SelectedIndex, 0, Items.Count - 1);

    itemCenters = new float[Items.Count];
    itemLefts = new float[Items.Count];
    itemWidths = new float[Items.Count];

    totalWidth = 0;
    var left = 0f;

    Vector3[] corners = new Vector3[4];

    for (int i = 0; i < Items.Count; ++i)
    {
      var item = Items[i].transform as RectTransform;
      // Clears any falloff scaling left by UpdateSizeAndColor before the item is measured and
      // repositioned.
      item.localScale = Vector3.one;

      item.GetLocalCorners(corners);
      // corners order:
      // [0] left bottom
      // [1] left top
      // [2] right top
      // [3] right bottom
      var cornerLeft = Mathf.Min(corners[0].x, corners[1].x, corners[2].x, corners[3].x);
      var cornerRight = Mathf.Max(corners[0].x, corners[1].x, corners[2].x, corners[3].x);

      itemWidths[i] = cornerRight - cornerLeft;
      itemLefts[i] = left;
      itemCenters[i] = itemLefts[i] + itemWidths[i] / 2;
      totalWidth += itemWidths[i];
      if (i != 0)
        totalWidth += ItemPadding;

      left += itemWidths[i] + ItemPadding;

      // anchor to the C of L-C-R control node
      item.anchorMin = item.anchorMax = new Vector2(0.5f, 0.5f);
    }

    UpdateItemLayout(true);
  }

  protected override void Start()
  {
    currentCenterDeri = 0;

    // SelectedIndex is clamped here first, so a serialized index past the end becomes the last
    // item.
    OnItemsChanged();

    if (Items.Count > 0 && SelectedIndex == -1)
      SelectIndex(0, true);
    else
      SelectIndex(SelectedIndex, true);

    if (SelectedIndex != -1)
      currentCenter = itemCenters[SelectedIndex];

    UpdateItemLayout(true);
  }

  void Update()
  {
    // Guards against Items shrinking without UpdateItems, since every layout method skips work
    // when the index is -1.
    if (SelectedIndex >= Items.Count || SelectedIndex < 0)
      SelectedIndex = -1;

    // keep updating item layout: selected item is always at the selection container's center
    if (dragging)
      UpdateDraggingItemLayout();
    else
      UpdateItemLayout(false);
    
    // update items' size and color according the the distance to container's center
    UpdateSizeAndColor();
  }

  void UpdateSizeAndColor()
  {
    // The distance ratio is 0 at the container centre and 1 at half the container width or beyond.
    if (!EnableSizeFalloff && !EnableColorGradient)
      return;

    var container = transform as RectTransform;
    var containerRect = container.rect;

    for (int i = 0; i < Items.Count; ++i)
    {
      var item = Items[i].transform as RectTransform;

      var itemCenter = itemCenters[i];
      var dist = Mathf.Abs(itemCenter - currentCenter);
      var distRatio = Mathf.Clamp01(dist / (containerRect.width / 2));

      if (EnableSizeFalloff)
      {
        var scale = SizeFalloffCurve.Evaluate(distRatio);
        item.localScale = new Vector3(scale, scale, scale);
      }

      if (EnableColorGradient)
      {
        var group = Items[i].GetComponent<CanvasGroup>();
        // The selected item's alpha is never touched, so it keeps whatever value it already had.
        if (group && i != SelectedIndex)
        {
          var color = ColorGradient.Evaluate(distRatio);
          group.alpha = color.a;
        }
      }
    }
  }

  /// <summary>
  /// Maps the raw drag centre through a cubic around the selected item, so the strip resists near
  /// an item and catches up near the midpoint between items.
  /// </summary>
  void UpdateDraggingItemLayout()
  {
    if (SelectedIndex == -1)
      return;

    // Half of a slot; for a width of 100 and padding of 8 this is 54.
    var width = (itemWidths[SelectedIndex] + ItemPadding) / 2;
    var distRatio = (itemCenters[SelectedIndex] - currentCenter) / width;
    distRatio = Mathf.Clamp(distRatio, -1, 1);
    // Example: 27 units off gives a ratio of 0.5, which cubes to 0.125 for a drawn offset of 6.75.
    // At a ratio of ±1 the offset equals the full 54, so the position stays continuous when the
    // nearest item changes.
    var modifiedDistRatio = Mathf.Sign(distRatio) * Mathf.Pow(Mathf.Abs(distRatio), 3);

    dragCurrentCenter = itemCenters[SelectedIndex] - modifiedDistRatio * width;

    for (int i = 0; i < Items.Count; ++i)
    {
      var item = Items[i].transform as RectTransform;
      var center = itemCenters[i];
      var localPos = item.localPosition;
      localPos.x = center - dragCurrentCenter;
      localPos.y = 0;
      item.localPosition = localPos;
    }
  }

  /// <summary>
  /// teleport only bypasses the unchanged-centre early return. The centre still snaps only within 1
  /// unit, and otherwise takes one SmoothDamp step with a 0.2s smooth time.
  /// </summary>
  public void UpdateItemLayout(bool teleport)
  {
    if (SelectedIndex == -1)
      return;

    var targetCenter = itemCenters[SelectedIndex];
    if (targetCenter == currentCenter && !teleport)
      return;
    if (Mathf.Abs(targetCenter - currentCenter) <= 1f)
    {
      currentCenter = targetCenter;
      currentCenterDeri = 0;
    }
    else
      currentCenter = Mathf.SmoothDamp(currentCenter, targetCenter, ref currentCenterDeri, 0.2f);

    for (int i = 0; i < Items.Count; ++i)
    {
      var item = Items[i].transform as RectTransform;
      var center = itemCenters[i];
      var localPos = item.localPosition;
      // The item whose strip centre equals currentCenter lands on the container's centre anchor.
      localPos.x = center - currentCenter;
      localPos.y = 0;
      item.localPosition = localPos;
    }
  }

  /// <summary>
  /// currentCenter is the strip coordinate shown at the container's centre. currentCenterDeri is
  /// the velocity that SmoothDamp carries between frames.
  /// </summary>
  float currentCenter;
  float currentCenterDeri;

  bool dragging;
  float startDragX;
  float startDragCenter;
  float dragLastCenter;
  /// <summary>
  /// Eased centre that is drawn during a drag and adopted as currentCenter when the drag ends.
  /// </summary>
  float dragCurrentCenter;
}
