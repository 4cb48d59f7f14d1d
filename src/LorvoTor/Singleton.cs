using UnityEngine;

namespace LorvoTor
{
    /// <summary>
    /// The live scene object of type T, found when first asked for; T need not derive from this
    /// class, so any scene component can be reached this way.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        protected static T _instance;

        public static T instance
        {
            get
            {
                if (_instance == null)
                    _instance = FindObjectOfType<T>();
                return _instance;
            }
        }
    }
}
