using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

//This script manages the scroll menu behaviour: it snaps the element closest to the center of the menu and fades, scales and rotates the elements around it.
/// <summary>
/// Vertical snapping scroll list that reports page changes through "OnSelectionPageChangedEvent" and "OnSelectionPageChangingEvent"
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class UIVerticalScrollSnap : UIScrollSnap, IBeginDragHandler, IEndDragHandler
{
    [SpaceAttribute(20f)]
    [HeaderAttribute("Center")]
    private float topY = 50f;

    private float bottomY = 50f;

    [SerializeField]
    private float verticalLayoutGroupSpacing;

    [SerializeField]
    private float itemHeight;

    [SerializeField]
    private RectTransform topTransform;

    private float centerY;

    [Tooltip("Select the item to be in center on start. (optional)")]
    [SerializeField]
    private RectTransform centerTransform;

    [SerializeField]
    private RectTransform bottomTransform;

    [SerializeField]
    [Tooltip("Event fires as the page changed")]
    private SelectionPageChangedEvent m_OnSelectionPageChangedEvent = new SelectionPageChangedEvent();

    [SerializeField]
    [Tooltip("Event fires as the page changes, while dragging or jumping")]
    private SelectionPageChangingEvent m_OnSelectionPageChangingEvent = new SelectionPageChangingEvent();

    ///<summary>
    /// Event listener to pass a value when the Page was Changed
    /// The int will represent the index of the selected page
    /// </summary>
    [Serializable]
    public class SelectionPageChangedEvent : UnityEvent<int> { }

    ///<summary>
    /// Event listener to pass a value when the Page as it was Changed
    /// The bool will represent the state of the event
    /// True, while dragging or jumping
    /// </summary>
    [Serializable]
    public class SelectionPageChangingEvent : UnityEvent<bool> { }

    /// <summary>
    /// Event listener to pass a value when the Page as it was Changed
    /// </summary>
    public SelectionPageChangedEvent OnSelectionPageChangedEvent { get => m_OnSelectionPageChangedEvent; set => m_OnSelectionPageChangedEvent = value; }
    /// <summary>
    /// Event listener to pass a value when the Page as it is changing
    /// </summary>
    public SelectionPageChangingEvent OnSelectionPageChangingEvent { get => m_OnSelectionPageChangingEvent; set => m_OnSelectionPageChangingEvent = value; }

    [SpaceAttribute(10f)]
    [HeaderAttribute("Alpha")]
    [SerializeField]
    private float minAlpha;

    [HeaderAttribute("Scale")]
    public float minScale = 0.85f;
    public float scaleExtra = 1f;
    [SerializeField]
    private float alphaExtra = 2.5f;

    [SpaceAttribute(10f)]
    [HeaderAttribute("Rotate")]
    [SerializeField]
    private float scaleRotate = 1f;

    //reference to if you want a button to go to the next page.
    [HeaderAttribute("Options")]
    [Tooltip("Button to go to the next page. (optional)")]
    [SerializeField]
    private Button ScrollUpButton;
    //reference to if you want a button to go back a page.
    [Tooltip("Button to go to the previous page. (optional)")]
    [SerializeField]
    private Button ScrollDownButton;

    private float[] distReposition;
    private float[] distance;
    private float minDistance;

    [HeaderAttribute("AutoSnap")]
    [SpaceAttribute(10f)]
    // delta distance between distance value of the selected child between last frame and next one [Abs value]
    [SerializeField]
    private float deltaYToSnap = 1f;
    [SerializeField]

    private float timeToTransition = 0.0025f;

    /// <summary>
    /// Starts true so that nothing snaps or changes selection until Awake has finished measuring.
    /// </summary>
    public bool isChanging = true;

    private float deltaMinY;
    private float deltaCenterY;
    private float deltaMaxY;
    private int indexToSnap = -1;
    #region Public Methods    

    ///<summary>
    /// Here are defined the size of the Scroll Area and the height of each Page/Items
    /// </summary>
    public virtual void Awake()
    {
        // if the user did not assign the scroll rect, find current one.
        if (scrollRect == null)
        {
            scrollRect = GetComponent<ScrollRect>();
        }

        // if the user did not assign the content, find current one.
        if (contents == null)
        {
            contents = scrollRect.content;
        }

        if (ScrollUpButton)
        {
            ScrollUpButton.onClick.AddListener(() =>
            {
                ScrollUp();
            });
        }

        if (ScrollDownButton)
        {
            ScrollDownButton.onClick.AddListener(() =>
            {
                ScrollDown();
            });
        }

        if (!centerTransform)
        {
            Debug.LogWarning("Please define the RectTransform for the Center viewport of the scrollable area");
        }

        if (hideDetailView && detailView)
            detailView.SetActive(false);

        // A spacing of 0 is read from the content's VerticalLayoutGroup, so the content must have
        // one in that case.
        if (verticalLayoutGroupSpacing == 0)
            verticalLayoutGroupSpacing = contents.GetComponent<VerticalLayoutGroup>().spacing;

        if (centerTransform != null)
        {
            centerY = centerTransform.position.y;
            scrollRect.transform.position = centerTransform.position;
        }


        // One item step is the detail view's height plus the layout spacing. For example, 200 high
        // with 20 spacing gives 220, so the default limits are 660 above and -660 below the
        // centre.
        itemHeight = detailViewRectTransform.rect.height + verticalLayoutGroupSpacing;
        if (topTransform != null && centerTransform != null)
        {
            topY = topTransform.position.y - centerTransform.position.y;
        }
        else
            topY = itemHeight * 3f;

        if (bottomTransform != null && centerTransform != null)
        {
            bottomY = bottomTransform.position.y - centerTransform.position.y;
        }
        else
            bottomY = -itemHeight * 3f;

        isChanging = false;
    }


    public void UpdateLayout()
    {

        distance = new float[elementLength];

        // distance is still all zero here, so minDistance starts at 0 until ForeUpdate recomputes
        // it.
        minDistance = Mathf.Min(distance);

        distReposition = new float[elementLength];

        // These are the content anchored y values that centre the first and last items, matching
        // ScrollTo's formula. For example, 220 high with 5 items gives 110 and 990.
        deltaMinY = itemHeight * 0.5f;
        deltaCenterY = (itemHeight * elementLength) * 0.5f;
        deltaMaxY = (itemHeight * (elementLength - 1)) + itemHeight * 0.5f;

        for (int i = 0; i < elementLength; i++)
        {

            // Signed offset of each item from the centre line. Its sign selects whether topY or
            // bottomY scales the fade, shrink and tilt.
            distReposition[i] = centerY - items[i].transform.position.y;


            distance[i] = Mathf.Abs(distReposition[i]);


        }


        ForeUpdate();
    }

    /// <summary>
    /// Recalculate the position of all elements and apply the selection state for the one in the middle
    /// </summary>
    // Runs once every frame which happens after Update
    public void LateUpdate()
    {
        if (elementLength > 0)
        {
            try
            {
                for (int i = 0; i < elementLength; i++)
                {
                    distReposition[i] = centerY - items[i].transform.position.y;
                    distance[i] = Mathf.Abs(distReposition[i]);
                }

                if (!isChanging && currentIndex != -1)
                {
                    //Fallback for overscroll top
                    if (deltaMinY - contents.anchoredPosition.y > deltaYToSnap * 50)
                    {
                        indexToSnap = 0;
                        ScrollTo(indexToSnap, false, 0.5f);
                    }
                    //Fallback for overscroll down
                    else if (contents.anchoredPosition.y - deltaMaxY > deltaYToSnap * 50)
                    {
                        indexToSnap = elementLength - 1;
                        ScrollTo(indexToSnap, false, 0.5f);
                    }
                }

                // Change in the nearest item's distance since the last ForeUpdate, times 1000.
                // When it is at most deltaYToSnap (for example, a 0.0005 move gives 0.5), the list
                // counts as settled.
                var min = Mathf.Abs(minDistance * 1000f - Mathf.Min(distance) * 1000f);

                if (min <= deltaYToSnap)
                {
                    // indexToSnap keeps the settle snap from being issued again every frame while
                    // the list stays still.
                    if (!isChanging && indexToSnap != currentIndex)
                    {
                        indexToSnap = currentIndex;
                        ScrollTo(indexToSnap, false, 0);
                    }
                }
                else
                {
                    //Animation ForwardUpdate
                    ForeUpdate();
                }
            }
            catch (Exception e)
            {
                Debug.LogError("LateUpdate" + e.Message);
            }
        }
    }

    private void ForeUpdate()
    {
        try
        {
            minDistance = Mathf.Min(distance);
            for (int i = 0; i < elementLength; i++)
            {
                //Update animating
                if (distReposition[i] > topY || distReposition[i] < bottomY)
                {
                    items[i].gameObject.SetActive(false);
                }
                else
                {
                    float distY = distReposition[i];


                    // For example, offset 330 with topY 660 gives 0.5. Times alphaExtra 2.5 that
                    // is 1.25, clamped to 1. The same 0.5 scale is clamped up to minScale 0.85.
                    float opacity = 1F - (distY > 0 ? Mathf.Abs(distY / topY) : Mathf.Abs(distY / bottomY));
                    items[i].canvasGroup.alpha = Mathf.Clamp(opacity * alphaExtra, minAlpha, 1f);

                    float scale = 1F - (distY > 0 ? Mathf.Abs(distY / topY) : Mathf.Abs(distY / bottomY));
                    items[i].transform.localScale = Vector2.one * Mathf.Clamp(scale * scaleExtra, minScale, 1f);

                    items[i].transform.SetRotation(new Vector2(0, distY / topY) * scaleRotate);

                    items[i].gameObject.SetActive(true);
                }

                //make selected index
                if (minDistance == distance[i] && !isChanging && currentIndex >= 0)
                {
                    currentIndex = i;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError("ForeUpdate" + e.Message);
        }
    }

    ///<summary>
    /// Call the screen/page/level by the number(index) inside the UIVericalScrollSnap element
    /// <param name="index">Number of the Screen/Page/Level to be selected and reveal. First page is index 0</param>
    /// <param name="disableScroll">Optional parameter to disable the Scrollable Area</param>
    /// </summary>
    public void ScrollTo(int index, bool disableScroll = true, float extraTime = 0, bool force = false, Action onDone = null)
    {
        // Negative indices and empty lists are ignored. Indices past the end are clamped to the
        // last item.
        if (index < 0 || elementLength == 0)
            return;

        if (index >= elementLength)
        {
            index = elementLength - 1;
        }

        // While a move or drag is in progress, calls are dropped unless force is set.
        if (!isChanging || force)
        {
            isChanging = true;
            if (OnSelectionPageChangingEvent != null)
                OnSelectionPageChangingEvent.Invoke(isChanging);
            currentIndex = index;
            // Killing the running tween and the pending "delayTime" call ensures that only the
            // newest move fires the completion events.
            contents.DOKill();
            DOTween.Kill("delayTime");
            scrollRect.vertical = !disableScroll;

            // The content y that centres the item. For example, index 2 with step 220 gives 550.
            float moveDistance = (itemHeight * index) + itemHeight * 0.5f;

            var newPos = new Vector2(contents.anchoredPosition.x, moveDistance);

            float rangeY = Math.Abs(contents.anchoredPosition.y - newPos.y);

            // Duration is proportional to distance, clamped to 0.15 to 1.25 s, plus extraTime. For
            // example, 440 units gives 1.1 s.
            contents.DOAnchorPosY(newPos.y, Mathf.Clamp(rangeY * timeToTransition, 0.15f, 1.25f) + extraTime).OnComplete(() =>
            {
                // extraTime is waited again after the tween before scrolling is re-enabled and the
                // events fire.
                DOVirtual.DelayedCall(extraTime, () =>
                {
                    scrollRect.vertical = true;
                    isChanging = false;

                    if (OnSelectionPageChangingEvent != null)
                        OnSelectionPageChangingEvent.Invoke(isChanging);

                    if (OnSelectionPageChangedEvent != null)
                        OnSelectionPageChangedEvent.Invoke(currentIndex);

                    indexToSnap = currentIndex;

                    if (onDone != null) onDone();

                }).SetId("delayTime");
            });

        }
    }
    /// <summary>
    /// Scrolls to the previous item, used by the arrow buttons.
    /// </summary>
    public void ScrollUp()
    {
        if (currentIndex > 0)
        {
            ScrollTo(currentIndex - 1);
        }
    }

    /// <summary>
    /// Scrolls to the next item, used by the arrow buttons.
    /// </summary>
    public void ScrollDown()
    {

        // An index one past the end is clamped to the last item by ScrollTo.
        if (currentIndex < items.Count)
        {
            ScrollTo(currentIndex + 1);
        }
    }

    public virtual void OnEndDrag(PointerEventData eventData)
    {
        // Clearing isChanging lets LateUpdate snap to the nearest item once motion settles.
        isChanging = false;

        if (OnSelectionPageChangingEvent != null)
            OnSelectionPageChangingEvent.Invoke(isChanging);
    }

    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        // The drag takes over, so pending snaps are cancelled. isChanging stays true until
        // OnEndDrag to block selection updates and snapping.
        contents.DOKill();
        DOTween.Kill("delayTime");
        isChanging = true;
        scrollRect.vertical = true;

        if (OnSelectionPageChangingEvent != null)
            OnSelectionPageChangingEvent.Invoke(isChanging);
    }

    #endregion Public Methods
}
