using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class UITabs : MonoBehaviour
{
    [SerializeField] private List<UITab> toggles;

    public int Select
    {
        get
        {
            // -1 means unset; the first selected tab is cached, and while none is selected every
            // read searches again.
            if (currentIndex == -1)
            {
                var tab = toggles.FirstOrDefault(x => x.IsSelect);
                if (tab != null)
                {
                    currentIndex = toggles.IndexOf(tab);
                }
            }

            return currentIndex;
        }

        set
        {
            if (currentIndex != value)
            {
                currentIndex = value;
            }

            // Runs even when unchanged, so at most one tab shows selected; an out-of-range value
            // clears all.
            for (var i = 0; i < toggles.Count; i++)
            {
                toggles[i].IsSelect = i == currentIndex;
            }
        }
    }

    /// <summary>
    /// currentIndex is kept, so Select still returns this tab.
    /// </summary>
    public virtual void Hide(int tab)
    {
        toggles[tab].IsSelect = false;
    }
    
    public virtual void HideAll()
    {
        for (var i = 0; i < toggles.Count; i++)
        {
            toggles[i].IsSelect = false;
        }
    }

    private int currentIndex = -1;
}
