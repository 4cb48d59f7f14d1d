using UnityEngine;

namespace Melderia.Libs
{
    public static class TransformExtensions
    {
        /// <summary>
        /// The T under the transform (hidden ones too with includeInactive), or else a copy of the
        /// prefab made under it, so a popup is made once and reused.
        /// </summary>
        public static T getOrInit<T>(this Transform parent, bool includeInactive, GameObject prefab) where T : Component
        {
            T item = parent.GetComponentInChildren<T>(includeInactive);
            if (item == null)
            {
                item = Object.Instantiate(prefab, parent).GetComponent<T>();
            }
            return item;
        }
    }
}
