/*
 * Gives each scene or popup subclass a single static instance that shows and hides itself through
 * the UIAnimation on the same object. Awake registers the first instance and wires the animation's
 * start, show-completed and hide-completed events to overridable hooks, and OnDestroy clears the
 * slot. Subclasses that override Awake must call base.Awake, or Show and Hide find no instance.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(UIAnimation))]
public abstract class SceneBehaviour<T> : MonoBehaviour where T : SceneBehaviour<T>
{
    private static T _instance;
    [HideInInspector]
    public UIAnimation uiAnimation;
    public static T instance
    {
        get
        {
            return _instance;
        }

        protected set
        {
            _instance = value;
        }
    }

    protected virtual void Awake()
    {
        // A later copy destroys its whole GameObject, so only the first instance stays registered.
        if (_instance != null)
        {
            Destroy(this.gameObject);
            return;
        }
        _instance = (T)this;
        uiAnimation = GetComponent<UIAnimation>();
        // Without the component the instance is still registered, but the hooks stay unwired.
        if (uiAnimation == null)
        {
            UILog.LogError(instance.name + " [Start] uiAnimation ==null");
            return;
        }
        uiAnimation.OnStart.AddListener(UIStart);
        uiAnimation.OnShowCompleted.AddListener(UIShowed);
        uiAnimation.OnHideCompleted.AddListener(UIHided);
    }

    protected virtual void Start()
    {

    }

    protected virtual void OnDestroy()
    {
        // Only the registered instance clears the slot, so destroyed duplicates leave it alone.
        if (_instance == this)
        {
            _instance = default(T);
        }
    }

    public static void Show(TweenCallback actionOnShowCompleted = null)
    {
        if (instance == null)
        {
            Debug.LogError("[SceneBehaviour] instance " + typeof(T).Name + " == null. Please add it into gameobject or check base.Awake() when override Awake function!");
            return;
        }
        instance.uiAnimation.Show(null, actionOnShowCompleted, true);
    }

    public static void Hide(TweenCallback actionOnHideCompleted = null)
    {
        if (instance == null)
        {
            Debug.LogError("[SceneBehaviour] instance " + typeof(T).Name + " == null. Please add it into gameobject or check base.Awake() when override Awake function!");
            return;
        }
        instance.uiAnimation.Hide(actionOnHideCompleted);
    }

    protected virtual void UIStart() { }

    protected virtual void UIShowed()
    { }

    protected virtual void UIHided()
    { }
    
    public void ShowPopup()
    {
        Show();
    }

    public static bool isShow()
    {
        return instance.gameObject.activeInHierarchy;
    }

    
}
