namespace YoExts
{
    /// <summary>
    /// A scene object with one live instance: set when it wakes, cleared when it is destroyed, so a
    /// screen can be closed and opened again. The lookup is LorvoTor.Singleton's, so both reach the
    /// same instance.
    /// </summary>
    public class Singleton<T> : LorvoTor.Singleton<T> where T : Singleton<T>
    {
        protected virtual void Awake()
        {
            _instance = (T)this;
        }

        protected virtual void OnDestroy()
        {
            if (_instance == this)
                _instance = null;
        }
    }
}
