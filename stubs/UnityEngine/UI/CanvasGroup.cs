// Stand-in for UnityEngine.CanvasGroup (Unity engine): alpha, interactable and blocksRaycasts for a
// subtree; Selectable.IsInteractable and the host's pointer honour the last two.
namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        private float m_Alpha = 1f;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }

        /// <summary>Whether the enabled groups on the object and its parents (up to one that ignores its
        /// parents) allow interaction (or, with interaction false, raycasts).</summary>
        internal static bool Allows(Transform from, bool interaction)
        {
            for (Transform t = from; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (interaction ? !g.interactable : !g.blocksRaycasts) return false;
                    stop |= g.ignoreParentGroups;
                }
                if (stop) break;
            }
            return true;
        }
    }
}
