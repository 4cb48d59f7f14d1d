// Stand-in for UnityEngine.UI.LayoutRebuilder (Unity UI): runs the layout of every enabled layout
// group and fitter once a frame (Engine.Updating, after the Update messages), or at once on
// ForceRebuildLayoutImmediate. Sizes go deepest object first, then groups place children top down.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public static class LayoutRebuilder
    {
        private static readonly List<UIBehaviour> items = new List<UIBehaviour>();

        static LayoutRebuilder()
        {
            Stubs.Engine.Updating += Run;
            Stubs.Engine.Resetting += items.Clear;
        }

        internal static void Add(UIBehaviour item) { if (!items.Contains(item)) items.Add(item); }
        internal static void Remove(UIBehaviour item) { items.Remove(item); }

        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { Run(); }

        private static int Depth(Component c) { int d = 0; for (Transform t = c.transform.parent; t != null; t = t.parent) d++; return d; }

        private static void Run()
        {
            items.RemoveAll(i => !i);
            List<UIBehaviour> live = items.Where(i => i.isActiveAndEnabled).OrderByDescending(Depth).ToList();
            foreach (UIBehaviour i in live)
            {
                try
                {
                    if (i is AspectRatioFitter a) a.Apply();
                    else if (i is ContentSizeFitter f) f.Fit();
                }
                catch (Exception e) { Stubs.Engine.ReportException(e); }
            }
            for (int k = live.Count - 1; k >= 0; k--)
            {
                if (!(live[k] is LayoutGroup g)) continue;
                try { g.Arrange(); } catch (Exception e) { Stubs.Engine.ReportException(e); }
            }
        }
    }
}
