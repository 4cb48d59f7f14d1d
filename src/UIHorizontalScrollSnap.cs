/*
 * Snaps a list of items on the y axis of a ScrollRect to a center line, tweening the content with
 * DOTween. Items are added through AddChild, often as copies of the detailView template, and are
 * kept in three parallel lists in the same order. Each LateUpdate measures every item's distance
 * from centerTransform, then fades, scales or hides it and tracks the nearest item as
 * currentIndex. When the content overshoots either end or stops moving, the component calls
 * ScrollTo. The isChanging flag, shared by the drag handlers, ScrollTo and LateUpdate, blocks
 * auto-snapping while a drag or tween runs. UpdateLayout must run after the list changes so the
 * arrays and bounds match it.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class UIHorizontalScrollSnap : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    public bool hideDetailView = true;

    [Tooltip("Scrollable area (content of desired ScrollRect)")]
    public RectTransform contents;
    public ScrollRect scrollRect;

    [Header("Infomation")]
    public int currentIndex = -1;
    [Tooltip("Elements to populate inside the scroller")]
    private List<GameObject> items = new List<GameObject>();
    /// <summary>
    /// Holds each item's transform and its first child; visibility toggles that child, so the
    /// item's root object stays active.
    /// </summary>
    private List<ItemRect> itemsRect = new List<ItemRect>();
    private List<CanvasGroup> itemsCanvasGroup = new List<CanvasGroup>();

    public GameObject detailView;
    [SerializeField] private RectTransform topTransform;
    /// <summary>
    /// World y of centerTransform, captured in UpdateLayout.
    /// </summary>
    private float centerY;
    [SerializeField] private RectTransform centerTransform;
    [SerializeField] private RectTransform bottomTransform;
    [Space(20)]
    [Header("Center")]
    private float topY = 50;
    private float bottomY = 50;


    [SerializeField]
    [Tooltip("Event fires as the page changed")]
    private SelectionPageChangedEvent m_OnSelectionPageChangedEvent = new SelectionPageChangedEvent();
    [SerializeField]
    [Tooltip("Event fires as the page changes, while dragging or jumping")]
    private SelectionPageChangingEvent m_OnSelectionPageChangingEvent = new SelectionPageChangingEvent();

    [Header("Scale")]
    public float minScale = 0.75f;
    public float scaleExtra = 1;
    public float alphaExtra = 2.5f;

    [Space(10)]
    [Header("Alpha")]
    public float minAlpha;

    [Header("Options")]
    [Tooltip("Button to go to the next page. (optional)")]
    public Button ScrollUpButton;

    [Tooltip("Button to go to the previous page. (optional)")]
    public Button ScrollDownButton;

    /// <summary>
    /// Every item is treated as having the template's height.
    /// </summary>
    private float itemHeight;

    /// <summary>
    /// Per-item signed and absolute distances to centerY, resized by UpdateLayout.
    /// </summary>
    private float[] distReposition;
    private float[] distance;
    /// <summary>
    /// Smallest distance recorded on the last frame that counted as moving; LateUpdate compares
    /// against it to tell that motion has settled.
    /// </summary>
    private float minDistance;

    [Tooltip("Event fired when a specific item is clicked, exposes index number of item. (optional)")]
    public UnityEvent<int> ButtonClicked;

    [Tooltip("Select the item to be in center on start. (optional)")]
    private int elementLength;
    
    [Header("AutoSnap")]
    [Space(10)]
    public float deltaYToSnap = 1;
    /// <summary>
    /// Content y that centers the first item and, in deltaMaxY, the last; with height 100 and 5
    /// items they are 50 and 450.
    /// </summary>
    private float deltaMinY;
    private float deltaCenterY;
    private float deltaMaxY;
    /// <summary>
    /// Seconds of tween per unit of distance, before clamping to 0.15–1.25 s.
    /// </summary>
    public float timeToTransition = 0.0025f;
    
    /// <summary>
    /// Awake resets this to false, so the component starts idle.
    /// </summary>
    public bool isChanging = true;
    /// <summary>
    /// Last index a snap was aimed at; LateUpdate snaps again only when it differs from
    /// currentIndex.
    /// </summary>
    private int indexToSnap = -1;

    public SelectionPageChangedEvent OnSelectionPageChangedEvent
    {
        get => m_OnSelectionPageChangedEvent;
        set => m_OnSelectionPageChangedEvent = value;
    }

    public SelectionPageChangingEvent OnSelectionPageChangingEvent
    {
        get => m_OnSelectionPageChangingEvent;
        set => m_OnSelectionPageChangingEvent = value;
    }

    /// <summary>
    /// Fills in the ScrollRect and content if unset, wires the optional buttons, and hides the
    /// template so only copies show.
    /// </summary>
    public virtual void Awake()
    {
        if (scrollRect == null)
        {
            this.scrollRect = this.GetComponent<ScrollRect>();
        }
        if (this.contents == null)
        {
            this.contents = this.scrollRect.content;
        }

        if (ScrollUpButton)
        {
            this.ScrollUpButton.onClick.AddListener(() => { this.ScrollUp(); });
        }

        if (ScrollDownButton)
        {
            this.ScrollDownButton.onClick.AddListener(() => { this.ScrollDown(); });
        }

        if (!centerTransform)
        {
            Debug.LogError("Please define the RectTransform for the Center viewport of the scrollable area");
        }

        if (hideDetailView && detailView)
        {
            detailView.SetActive(false);
        }
        isChanging = false;
    }

    /// <summary>
    /// Jumps to a preset index with user scrolling blocked until the tween finishes; ScrollTo also
    /// clamps any index at or past elementLength to the last item.
    /// </summary>
    public virtual void Start()
    {
        UpdateLayout();
        if (currentIndex >= 0)
        {
            currentIndex = currentIndex > items.Count ? items.Count - 1 : currentIndex;
            ScrollTo(currentIndex, true);
        }
    }

    public void UpdateLayout()
    {
        elementLength = items.Count;
        distance = new float[elementLength];
        // Mathf.Min over a fresh zero-filled array gives 0, and 0 for an empty one too, so the
        // recorded minimum restarts at 0.
        minDistance = Mathf.Min(distance);
        distReposition = new float[elementLength];
        centerY = centerTransform.position.y;
        topY = topTransform.position.y - centerTransform.position.y;
        bottomY = bottomTransform.position.y - centerTransform.position.y;
        scrollRect.transform.position = centerTransform.position;

        // Requires detailView, whose height sets every snap position.
        itemHeight = detailView.GetComponent<RectTransform>().rect.height;
        deltaMinY = itemHeight * 0.5f;
        deltaCenterY = itemHeight * elementLength * 0.5f;
        // Keeping the item count in elementLength means LateUpdate and ScrollTo ignore items added
        // with updateLayout false until this runs again.
        deltaMaxY = (itemHeight * (elementLength - 1)) + itemHeight * 0.5f;
    }

    public void LateUpdate()
    {
        if (elementLength > 0)
        {
            try
            {
                for (int i = 0; i < elementLength; i++)
                {
                    // Positive when the item lies below the center line.
                    distReposition[i] = centerY - itemsRect[i].transform.position.y;
                    distance[i] = Mathf.Abs(distReposition[i]);
                }

                if (!isChanging && currentIndex != -1)
                {
                    // Overshoot past the first item by more than deltaYToSnap × 50 snaps back with
                    // 0.5 s extra; with deltaYToSnap 1 and deltaMinY 50, content y −10 gives 60 >
                    // 50 and snaps to index 0.
                    if (deltaMinY - contents.anchoredPosition.y > deltaYToSnap * 50)
                    {
                        this.indexToSnap = 0;
                        ScrollTo(indexToSnap, false, 0.5f);
                    }
                    else if (contents.anchoredPosition.y - deltaMaxY > deltaYToSnap * 50)
                    {
                        this.indexToSnap = elementLength - 1;
                        ScrollTo(indexToSnap, false, 0.5f);
                    }
                }
                // Treats the list as settled when the nearest distance changed by at most
                // deltaYToSnap/1000 since the recorded minimum (0.001 for deltaYToSnap 1), then
                // snaps to the tracked item at once.
                if (Mathf.Abs(this.minDistance * 1000 - Mathf.Min(distance) * 1000) <= this.deltaYToSnap)
                {
                    if (!isChanging && indexToSnap != currentIndex)
                    {
                        this.indexToSnap = this.currentIndex;
                        ScrollTo(indexToSnap, false, 0);
                    }
                }
                else
                {
                    // The moving branch records the new minimum and refreshes visuals, so an item
                    // stops updating once motion settles.
                    this.minDistance = Mathf.Min(distance);

                    for (int i = 0; i < elementLength; i++)
                    {
                        if (distReposition[i] > topY ||
                            distReposition[i] < bottomY)
                        {
                            itemsRect[i].gameObject.SetActive(false);
                        }
                        else
                        {
                            float dist = distReposition[i];
                            // Falls off linearly from 1 at the center to 0 at the bound; with topY
                            // 300 and dist 150, ratio 0.5 gives alpha min(1.25, 1) = 1 and scale
                            // max(0.5, 0.75) = 0.75.
                            float ratio = 1 - (dist > 0 ? Mathf.Abs(dist / topY) : Mathf.Abs(dist / bottomY));
                            itemsCanvasGroup[i].alpha = Mathf.Clamp(ratio * alphaExtra, minAlpha, 1);
                            float scaleRatio = 1 - (dist > 0 ? Mathf.Abs(dist / topY) : Mathf.Abs(dist / bottomY));
                            itemsRect[i].transform.localScale = Vector2.one * Mathf.Clamp(scaleRatio * scaleExtra, minScale, 1);
                            itemsRect[i].gameObject.SetActive(true);
                        }

                        // The selection follows the nearest item only while idle and once a
                        // selection exists.
                        if (minDistance == distance[i] && !isChanging && currentIndex >= 0)
                        {
                            currentIndex = i;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception is logged and the rest of this frame's pass is skipped.
                Debug.LogError("Later update" + e.Message);
            }
        }
    }

    /// <summary>
    /// Ignored during another scroll unless force is set; disableScroll blocks user scrolling until
    /// the tween and its delay end.
    /// </summary>
    public void ScrollTo(int index, bool disableScroll = true, float extraTime = 0, bool force = false, Action onDone = null)
    {
        if (index < 0 || elementLength == 0)
        {
            return;
        }
        if (index >= elementLength)
        {
            index = elementLength - 1;
        }
        if (!isChanging || force)
        {
            isChanging = true;
            OnSelectionPageChangingEvent?.Invoke(isChanging);

            currentIndex = index;
            // Stops the running tween and this list's pending delayed call, so an old completion
            // cannot clear isChanging or report a stale index.
            contents.DOKill();
            DOTween.Kill(this);
            scrollRect.vertical = !disableScroll;

            // Aims at the item's center, e.g. index 2 with height 100 gives y 250.
            float valueTransitionY = itemHeight * index + itemHeight * 0.5f;
            Vector2 destitionPosition = new Vector2(this.contents.anchoredPosition.x, valueTransitionY);
            float dis = Math.Abs(contents.anchoredPosition.y - destitionPosition.y);
            // Duration is distance × timeToTransition clamped to [0.15, 1.25] plus extraTime, so
            // 200 units at 0.0025 take 0.5 s; extraTime is waited again after the tween.
            contents.DOAnchorPosY(destitionPosition.y, Mathf.Clamp(dis * timeToTransition, 0.15f, 1.25f) + extraTime).OnComplete(() =>
            {
                DOVirtual.DelayedCall(extraTime, () =>
                {
                    scrollRect.vertical = true;
                    isChanging = false;
                    OnSelectionPageChangingEvent?.Invoke(isChanging);
                    OnSelectionPageChangedEvent?.Invoke(currentIndex);
                    // Matching indexToSnap to the result stops LateUpdate's settle check from
                    // snapping again.
                    this.indexToSnap = currentIndex;
                    onDone?.Invoke();
                }).SetId(this);
            });
        }
    }

    public void ScrollUp()
    {
        if (currentIndex > 0)
        {
            ScrollTo(currentIndex - 1);
        }
    }

    public void ScrollDown()
    {
        // From the last item this asks for index Count, which ScrollTo clamps back to the last
        // item.
        if (currentIndex < items.Count)
        {
            ScrollTo(currentIndex + 1);
        }
    }

    /// <summary>
    /// Clearing the flag lets LateUpdate snap to the nearest item once the content settles.
    /// </summary>
    public virtual void OnEndDrag(PointerEventData eventData)
    {
        isChanging = false;
        OnSelectionPageChangingEvent?.Invoke(isChanging);
    }

    /// <summary>
    /// Kills any running snap and its delayed completion, then reopens scrolling so the drag takes
    /// over.
    /// </summary>
    public virtual void OnBeginDrag(PointerEventData eventData)
    {
        contents.DOKill();
        DOTween.Kill(this);
        isChanging = true;
        scrollRect.vertical = true;
        OnSelectionPageChangingEvent?.Invoke(isChanging);
    }

    /// <summary>
    /// Returns an active, unparented copy of the template at unit scale, or null without a
    /// template.
    /// </summary>
    public GameObject GetDetailView()
    {
        if (detailView != null)
        {
            GameObject obj = Instantiate(detailView);
            if (obj != null)
            {
                obj.SetActive(true);
                obj.transform.localScale = new Vector3(1, 1, 1);
                return obj;
            }
        }
        return null;
    }

    public T GetUIView<T>(GameObject obj) where T : Component
    {
        if (obj == null)
        {
            return null;
        }
        return obj.GetComponent(typeof(T)) as T;
    }

    public T GetCurrentView<T>() where T : Component
    {
        if (items.Count > 0)
        {
            // Indexes by currentIndex, so a valid selection must exist.
            return items[currentIndex].GetComponent<T>();
        }

        return null;
    }

    public void AddChild(GameObject obj = null, bool updateLayout = true)
    {
        if(obj == null && detailView != null)
        {
            // Without an object, the detailView template is copied and shown, as Awake may have
            // hidden the template.
            obj = Instantiate(detailView);
            obj.SetActive(true);
        }
        // The two-argument call picks the overload with worldPositionStays false.
        AddChild(obj, false, updateLayout);
    }

    public void AddChild(GameObject obj, bool worldPositionStays, bool updateLayout = true)
    {
        obj.transform.SetParent(contents, worldPositionStays);
        items.Add(obj);
        Transform transform = obj.transform;
        // Each item needs at least one child, the part hidden and shown by LateUpdate.
        GameObject gameObject = obj.transform.GetChild(0).gameObject;
        itemsRect.Add(new ItemRect(transform, gameObject));
        itemsCanvasGroup.Add(obj.GetComponent<CanvasGroup>());
        if (updateLayout)
        {
            UpdateLayout();
        }
    }

    public void RemoveChild(int index, out GameObject childRemoved)
    {
        childRemoved = null;
        if (index < 0 || index >= items.Count)
        {
            return;
        }

        // Resets the horizontal scroll position before the lists shrink.
        scrollRect.horizontalNormalizedPosition = 0;
        var obj = items[index];
        // The object is unparented, not destroyed; the caller receives it through childRemoved.
        obj.transform.SetParent(null);
        items.RemoveAt(index);
        itemsRect.RemoveAt(index);
        itemsCanvasGroup.RemoveAt(index);
        UpdateLayout();
        childRemoved = obj;
    }

    public void RemoveAllChildren(bool destroy)
    {
        // Walking backwards keeps the remaining indices valid; each removal reruns UpdateLayout.
        for (int i = items.Count - 1; i >= 0; i--)
        {
            GameObject removedGo = null;
            RemoveChild(i, out removedGo);
            if (destroy)
            {
                Destroy(removedGo);
            }
        }
    }

    /// <summary>
    /// Raised with the final index when a snap completes; the changing event carries true at the
    /// start of a drag or snap and false at its end.
    /// </summary>
    [Serializable]
    public class SelectionPageChangedEvent : UnityEvent<int> { }

    [Serializable]
    public class SelectionPageChangingEvent : UnityEvent<bool> { }
    public class ItemRect
    {
        public Transform transform;
        public GameObject gameObject;

        public ItemRect(Transform tr, GameObject go)
        {
            transform = tr;
            gameObject = go;
        }
    }
}
