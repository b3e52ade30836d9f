/*
 * Extends ScrollRect into a horizontal picker that snaps one item at a time into the viewport
 * centre. Item objects are kept in childrenContainers, and each frame Update marks the item
 * closest to the centre as focused and steps toward the snap target while a snap is active. Drag
 * release, the arrow buttons and OnContentChange all pick a target through ScrollToItem, which
 * also refreshes the "OFFER n/m" title and the arrows. AddAllChildren lays items out with padding
 * so the end items can be centred.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class ScrollPicker : ScrollRect
{
    private enum ContainerType
    {
        Start, Middle, End
    }

    //Margins for scroll....
    private float paddingLeft;
    private float paddingRight;
    //Scrolling speed when snapping
    private const float scrollingToItemSpeed = 80f;

    private int mFocusedIndex;
    /// <summary>
    /// True while Update animates toward targetPosition; starting a drag clears it.
    /// </summary>
    private bool scrollingToItem;
    private bool dragging;
    private float targetPosition;

    public int m_It;
    public GameObject m_PreButton;
    public GameObject m_NextButton;
    public GameObject m_Title;
    
    private List<GameObject> childrenContainers = new List<GameObject>();


    public int focusedIndex
    {
        get { return mFocusedIndex; }
    }

    public Action<int> onItemFocused { get; set; }
    
    protected override void Start()
    {
        base.Start();
        
        // Items are collected from the content's children in hierarchy order, which fixes each
        // item's index.
        childrenContainers.Clear();
        for (int i = 0; i < content.transform.childCount; ++i)
        {
            childrenContainers.Add(content.transform.GetChild(i).gameObject);
        }

        m_PreButton = SceneUtil.FindChild(gameObject, "gift_button_left");
        m_PreButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            // Arrow targets are clamped to the first and last item, so pressing at an end re-snaps
            // to the current item.
            int preIndex = Mathf.Max(mFocusedIndex - 1, 0);
            ScrollToItem(preIndex);
        });

        m_NextButton = SceneUtil.FindChild(gameObject, "gift_button_right");
        m_NextButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            int nextIndex = Mathf.Min(mFocusedIndex + 1, childrenContainers.Count - 1);
            ScrollToItem(nextIndex);
        });

        SetTitle(mFocusedIndex);
    }

    /// <summary>
    /// 滑动内容改变 设置内容数据
    /// </summary>
    public void OnContentChange()
    {
        // Rebuilds the list from content's children, then recomputes focus and snaps to it; with
        // no children only the list is cleared.
        childrenContainers.Clear();
        for (int i = 0; i < content.transform.childCount; ++i)
        {
            if (content.transform.GetChild(i).gameObject != null)
                childrenContainers.Add(content.transform.GetChild(i).gameObject);
        }

        if (content.transform.childCount != 0)
        {
            UpdateFocusedItem();
            ScrollToItem(mFocusedIndex);
            SetTitle(mFocusedIndex);
        }
    }

    void Update()
    {
        UpdateFocusedItem();

        if (scrollingToItem)
        {
            // With content 1600 wide the step is 0.05 per frame, so crossing the whole range takes
            // 20 frames.
            float scrollToStep = scrollingToItemSpeed / content.rect.width;

            if (horizontalNormalizedPosition < targetPosition)
            {
                // Min and Max keep a step from overshooting the target, and Approximately then
                // ends the snap.
                horizontalNormalizedPosition = Mathf.Min(horizontalNormalizedPosition + scrollToStep, targetPosition);
                if (Mathf.Approximately(horizontalNormalizedPosition, targetPosition))
                {
                    scrollingToItem = false;
                }
            }
            else
            {
                horizontalNormalizedPosition = Mathf.Max(horizontalNormalizedPosition - scrollToStep, targetPosition);
                if (Mathf.Approximately(horizontalNormalizedPosition, targetPosition))
                {
                    scrollingToItem = false;
                }
            }
        }
    }


    /// <summary>
    /// 更新当前值
    /// </summary>
    private void UpdateFocusedItem()
    {
        // Scans every non-null item for the smallest distance to the viewport centre. The index
        // stays -1 only if no item qualifies, and then the focus is left unchanged.
        int newIndex = -1;
        float minDist = float.PositiveInfinity;
        for (int i = 0; i < childrenContainers.Count; ++i)
        {
            if (childrenContainers[i] == null)
                continue;
            float dist = DistFromChildToCenterOfViewPort(i);
            if (dist < minDist)
            {
                newIndex = i;
                minDist = dist;
            }
        }
        
        // The callback fires only when the closest item differs from the current focus.
        if (!(newIndex == -1 || newIndex == focusedIndex))
        {
            mFocusedIndex = newIndex;
            OnItemFocused(newIndex);
        }
    }

    public void ScrollToItem(int index)
    {
        // The title switches to the target at once, before the animation reaches it.
        SetTitle(index);

        targetPosition = CalcNormalizedPosition(index);
        if (!Mathf.Approximately(targetPosition, horizontalNormalizedPosition))
            scrollingToItem = true;
    }

    public void AddAllChildren(List<GameObject> children)
    {
        // Appends to the existing items, and the layout loop below positions all of them, not only
        // the new ones.
        childrenContainers.AddRange(children);
        if (children.Count > 0)
        {
            float width = children[0].GetComponent<RectTransform>().rect.width;


            // Padding lets the end items sit centred. A viewport of 600 and items of 200 give 200
            // on each side, and three items make the content 200*3+400 = 1000 wide; the first
            // child's width stands for all items.
            paddingLeft = paddingRight = viewport.rect.width * 0.5f - width * 0.5f;
            float totalWidth = width * children.Count + paddingLeft + paddingRight;
            content.offsetMax = new Vector2(totalWidth, content.offsetMax.y);

            float curOffsetX = paddingLeft;
            foreach (var child in childrenContainers)
            {
                RectTransform childTransform = child.GetComponent<RectTransform>();
                // Each child is anchored at the fraction of the content width where its centre
                // falls. Offsets of its own half size keep the child's size.
                childTransform.anchorMin = childTransform.anchorMax = new Vector2((curOffsetX + childTransform.rect.width * 0.5f) / content.rect.width, 0.5f);
                childTransform.offsetMin = new Vector2(-childTransform.rect.width * 0.5f, -childTransform.rect.height * 0.5f);
                childTransform.offsetMax = new Vector2(childTransform.rect.width * 0.5f, childTransform.rect.height * 0.5f);
                curOffsetX += childTransform.rect.width;
            }
        }
    }

    public void RemoveAllChildren()
    {
        childrenContainers.Clear();
        // DetachChildren unparents the items without destroying them.
        content.DetachChildren();
    }

    public void FocusIndex(int index)
    {
        // Jumps without animation and sets the focus directly, without calling onItemFocused or
        // updating the title.
        targetPosition = horizontalNormalizedPosition = CalcNormalizedPosition(index);
        mFocusedIndex = index;
    }

    public GameObject GetItem(int index)
    {
        return childrenContainers[index];
    }

    private float CalcNormalizedPosition(int index)
    {
        float viewWidth = viewport.rect.width;
        float contentWidth = content.rect.width;
        // Measures the item from the content's left edge, subtracts half the viewport so the
        // item's centre meets the viewport centre, then divides by the scrollable range. Viewport
        // 600, content 1000 and an item at 500 give (500−300)/400 = 0.5.
        float itemPos = childrenContainers[index].transform.localPosition.x - (content.rect.center.x - content.rect.width * 0.5f);
        return ((itemPos - viewWidth * 0.5f) / (contentWidth - viewWidth));
    }

    private float DistFromChildToCenterOfViewPort(int index)
    {
        float pivot = viewport.rect.center.x;

        var child = childrenContainers[index];
        if (child == null)
        {
            Debug.Log("DistFromChildToCenterOfViewPort, child is null, index = " + index);
        }
        // The child's world position is converted into viewport space so it can be compared with
        // the viewport's centre x.
        Vector3 relative = viewport.InverseTransformPoint(child.transform.position);
        return Mathf.Abs(pivot - relative.x);
    }

    private void OnItemFocused(int index)
    {
        if (onItemFocused != null)
        {
            onItemFocused(index);
        }
    }


    public override void OnBeginDrag(PointerEventData eventData)
    {
        dragging = true;
        scrollingToItem = false;
        base.OnBeginDrag(eventData);
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        dragging = false;
        int nextIndex = GetNextIndex();
        int focusIndex;
        if (nextIndex == mFocusedIndex)
        {
            focusIndex = mFocusedIndex;
        }
        else
        {
            float focusedDist = DistFromChildToCenterOfViewPort(mFocusedIndex);
            float nextDist = DistFromChildToCenterOfViewPort(nextIndex);

            if (nextDist * 0.1f < focusedDist)
            {
                focusIndex = nextIndex;
            }
            else
            {
                focusIndex = mFocusedIndex;
            }
        }

        // Snaps to the item the release velocity points to, unless the current one is still ten
        // times closer to the centre.
        ScrollToItem(focusIndex);
    }

    private int GetNextIndex()
    {
        int edge;
        // A release speed of 1 or less keeps the current item; positive x velocity moves toward
        // the previous item and negative toward the next.
        if (Mathf.Abs(velocity.x) <= 1f)
        {
            edge = mFocusedIndex;
        }
        else if (velocity.x > 0)
        {
            edge = mFocusedIndex - 1;
        }
        else
        {
            edge = mFocusedIndex + 1;
        }
        // An out-of-range neighbour falls back to the current index.
        return edge >= 0 && edge < content.transform.childCount ? edge : mFocusedIndex;
    }
    
    private void SetTitle(int index)
    {
        Debug.Log("SetTitle,index:" + index + ",count:" + childrenContainers.Count + ",focusedIndex:" + focusedIndex);
        // Shows a one-based position against the content's child count, so index 0 of 3 gives
        // "OFFER 1/3".
        SceneUtil.SetText(SceneUtil.FindChild(gameObject, "gift_content_title"), "OFFER " + (index+1) + "/" + content.transform.childCount);
        if (m_PreButton)
        {
            // The arrows are hidden at the first and last item.
            m_PreButton.SetActive(index != 0);
        }
        if (m_NextButton)
        {
            m_NextButton.SetActive(index != content.transform.childCount - 1);
        }
    }
}
