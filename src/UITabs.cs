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
            // -1 means unset; the first selected tab is cached, and once the cached tab is no
            // longer selected (another clicked, or hidden) every read searches again.
            if (currentIndex < 0 || currentIndex >= toggles.Count || !toggles[currentIndex].IsSelect)
            {
                var tab = toggles.FirstOrDefault(x => x.IsSelect);
                currentIndex = tab != null ? toggles.IndexOf(tab) : -1;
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
    /// Select then returns another selected tab, or -1.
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
