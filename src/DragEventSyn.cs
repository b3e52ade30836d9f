/*
 * Sends each drag gesture to one of two ScrollRects, choosing the axis once when the drag begins.
 * OnBeginDrag sets draggingDirection. OnDrag and OnEndDrag read it so that every event of the
 * gesture reaches the same ScrollRect, and OnEndDrag then resets it to NULL. During the drag,
 * movement on the other axis is cancelled before forwarding.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DragEventSyn : MonoBehaviour, IEndDragHandler, IBeginDragHandler, IDragHandler
{
    public ScrollRect mHorizontalScrollRect;
    public ScrollRect mVerticalScrollRect;

    #region Fields

    #region private

    enum ORIENTION
    {
        HORIZONTION,
        VERTICAL,
        NULL
    }

    private Vector2 startingValue;

    private ORIENTION draggingDirection = ORIENTION.NULL;

    #endregion

    #endregion

    #region Methods

    #region public

    public void OnEndDrag(PointerEventData eventData)
    {
        if (draggingDirection == ORIENTION.HORIZONTION)
        {
            mHorizontalScrollRect.OnEndDrag(eventData);
        }
        else
        {
            // This branch also runs when draggingDirection is NULL.
            mVerticalScrollRect.OnEndDrag(eventData);
        }

        draggingDirection = ORIENTION.NULL;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        float dragValueX = Mathf.Abs(eventData.position.x - eventData.pressPosition.x);
        float dragValueY = Mathf.Abs(eventData.position.y - eventData.pressPosition.y);

        // Ties go vertical: pressing at (0,0) and beginning at (5,5) gives 5 against 5, so
        // VERTICAL.
        if (dragValueX > dragValueY)
        {
            draggingDirection = ORIENTION.HORIZONTION;
        }
        else
        {
            draggingDirection = ORIENTION.VERTICAL;
        }

        if (draggingDirection == ORIENTION.HORIZONTION)
        {
            mHorizontalScrollRect.horizontal = true;
            mHorizontalScrollRect.OnBeginDrag(eventData);
        }
        else
        {
            mHorizontalScrollRect.horizontal = false;
            mVerticalScrollRect.OnBeginDrag(eventData);
        }
        // OnDrag pins the unused coordinate to this starting position.
        startingValue = eventData.position;
    }

    public void OnDrag(PointerEventData eventData)
    {
        //防止拖动时y,x轴漂移
        Vector2 delta = eventData.delta;
        Vector2 postion = eventData.position;
        // The pointer data is changed in place and then forwarded. Horizontal drags keep the
        // starting y with zero delta y, and vertical drags keep the starting x with zero delta x.
        if (draggingDirection == ORIENTION.HORIZONTION)
        {
            delta.y = 0;
            postion.y = startingValue.y;
        }
        else
        {
            delta.x = 0;
            postion.x = startingValue.x;
        }

        eventData.delta = delta;
        eventData.position = postion;

        if (draggingDirection == ORIENTION.HORIZONTION)
        {
            mHorizontalScrollRect.OnDrag(eventData);
        }
        else
        {
            mVerticalScrollRect.OnDrag(eventData);
        }
    }

    #endregion

    #endregion
}
