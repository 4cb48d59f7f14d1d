/*
 * Each frame, copies the target's rect height into this object's own height, keeping its width,
 * but only when the height has moved by at least 0.01.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RectSizeUtils : MonoBehaviour
{
    [SerializeField] private RectTransform target;
    private RectTransform curRectTransform;    
    /// <summary>
    /// Last copied height; it starts at 0, so a target whose height stays within 0.01 of zero never
    /// triggers a resize.
    /// </summary>
    private float heghtTarget;

    // Start is called before the first frame update
    void Start()
    {
        this.curRectTransform = this.GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        if(target == null || Math.Abs(heghtTarget - target.rect.height) < 0.01f)
        {
            return;
        }
        heghtTarget = target.rect.height;

        this.updateSize();
    }

    void updateSize()
    {
        this.curRectTransform.sizeDelta = new Vector2(curRectTransform.sizeDelta.x, heghtTarget);
    }
}
