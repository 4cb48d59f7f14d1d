/*
 * Keeps a list of copies of the detailView template parented under contents, each entry holding
 * the copy's transform, first child, CanvasGroup and a component of a requested type. Add
 * instantiates and registers a copy, GetCurrentView returns the component of the currentIndex
 * entry, and RemoveChild unparents and optionally destroys an entry. elementLength mirrors the
 * list count after each add or remove.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIScrollSnap : MonoBehaviour
{
    public ScrollRect scrollRect;

    public bool hideDetailView = true;

    [Tooltip("Scrollable area (content of desired ScrollRect)")]
    public RectTransform contents;

    [Header("Infomation")]
    public int currentIndex = -1;
    [Tooltip("Elements to populate inside the scroller")]
    public List<ItemRect> items = new List<ItemRect>();

    public GameObject detailView;
    public RectTransform detailViewRectTransform;
    public int elementLength;

    /// <summary>
    /// Returns null when there is no template; otherwise returns the component of type T, which is
    /// null when the copy lacks one.
    /// </summary>
    public virtual T Add<T>(bool worldPositionStays = false) where T : Component
    {
        if (detailView != null)
        {
            GameObject obj = GameObject.Instantiate(detailView);
            if (obj != null)
            {
                obj.SetActive(true);
                Transform rtransform = obj.transform;
                rtransform.localScale = new Vector3(1, 1, 1);
                rtransform.SetParent(contents, worldPositionStays);
                // The copy must have at least one child.
                GameObject gameObject = rtransform.GetChild(0).gameObject;
                CanvasGroup canvasGroup = rtransform.GetComponent<CanvasGroup>();
                Component component = rtransform.GetComponent(typeof(T));

                items.Add(new ItemRect(rtransform, gameObject, canvasGroup, component));

                elementLength = items.Count;
                return component as T;
            }
        }
        return null;
    }

    public virtual T GetCurrentView<T>() where T : Component
    {
        if (items.Count > 0)
        {
            // The stored component is cast with as, so a type other than the one given to Add
            // yields null.
            return items[currentIndex].component as T;
        }

        return null;
    }

    public virtual void RemoveChild(int index, bool destroy = true)
    {
        if (index < 0 || index >= items.Count)
        {
            return;
        }

        Transform transform = items[index].transform;

        // An entry whose transform is already destroyed stays in the list.
        if (transform)
        {
            transform.SetParent(null);
            items.RemoveAt(index);
            elementLength = items.Count;
            if (destroy)
            {
                // Unity destroys the object at the end of the frame.
                Destroy(transform.gameObject);
            }
        }
    }

    public virtual void RemoveAllChildren(bool destroy)
    {
        // Removing from the end keeps lower indices valid as the list shrinks.
        for (int i = items.Count - 1; i >= 0; i--)
        {
            RemoveChild(i, destroy);
        }
    }

    public class ItemRect
    {
        public Transform transform;
        public GameObject gameObject;
        public CanvasGroup canvasGroup;
        public Component component;

        public ItemRect(Transform tr, GameObject go, CanvasGroup cg, Component co)
        {
            transform = tr;
            gameObject = go;
            canvasGroup = cg;
            component = co;
        }
    }
}
