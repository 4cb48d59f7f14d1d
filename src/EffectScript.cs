/*
 * Animates an object from one state to another over a fixed time. EffectData holds a position, a z
 * rotation, a scale and an alpha. Each Run method resets both states, fills in the parts it
 * animates and calls Init, which applies the start state and switches the effect on. Update then
 * interpolates only the parts whose start and end differ, through virtual methods that subclasses
 * replace. When time is up it calls the callback and recycles the object unless told not to.
 */
using UnityEngine;

[System.Serializable]
public class EffectData
{
    public Vector3 position;
    public float rotate;
    public Vector3 scale;
    public float alpha;

    public EffectData()
    {
        position = Vector3.zero;
        rotate = 0.0f;
        scale = Vector3.one;
        alpha = 1.0f;
    }

    /// <summary>
    /// A null source resets the fields to the constructor's defaults. The Vector3 fields are
    /// structs, so the copy shares nothing with the source.
    /// </summary>
    public void Init(EffectData e)
    {
        if(e == null)
        {
            position = Vector3.zero;
            rotate = 0.0f;
            scale = Vector3.one;
            alpha = 1.0f;
            return;
        }

        position = e.position;
        rotate = e.rotate;
        scale = e.scale;
        alpha = e.alpha;
    }
}

public class EffectScript : MonoBehaviour
{
    public EffectData fromData;
    public EffectData toData;
    public SpriteRenderer mainSprite;
    public float timeToAnimation = 1.0f;
    public bool destroyOnDone = true;
    public Space space;
    System.Action onComplete;
    float elapsed = 0;
    bool isActive = false;

    public void Awake()
    {
        fromData = new EffectData();
        toData = new EffectData();
    }

    public virtual EffectScript SetSprite(Sprite s)
    {
        mainSprite.sprite = s;
        return this;
    }

    public virtual EffectScript SetTime(float time)
    {
        timeToAnimation = time;
        return this;
    }

    public virtual EffectScript SetOnComplete(System.Action comp)
    {
        onComplete = comp;
        return this;
    }

    public virtual EffectScript SetSpace(Space s)
    {
        space = s;
        return this;
    }

    public virtual EffectScript SetDestroyOnDone(bool destroy)
    {
        destroyOnDone = destroy;
        return this;
    }

    /// <summary>
    /// This also clears the completion callback, so SetOnComplete has to come after the Run call it
    /// is meant for. Time, space, sprite and destroy settings are kept.
    /// </summary>
    public void Reset()
    {
        elapsed = 0.0f;
        onComplete = null;

        // The null checks cover a call made before Awake has created the data.
        if (fromData == null) fromData = new EffectData();
        fromData.Init(null);

        if (toData == null) toData = new EffectData();
        toData.Init(null);
    }

    public virtual void Init()
    {
        transform.position = fromData.position;
        // Rotation is only ever about the z axis.
        transform.eulerAngles = fromData.rotate * Vector3.forward;
        transform.localScale = fromData.scale;
        if (mainSprite) mainSprite.SetAlpha(fromData.alpha);
        isActive = true;
    }

    public virtual void Run(EffectData from, EffectData to)
    {
        Reset();
        fromData.Init(from);
        toData.Init(to);
        
        Init();
    }

    public virtual void RunPosition(Vector3 fromPos, Vector3 toPos)
    {
        Reset();

        fromData.position = fromPos;
        toData.position = toPos;

        Init();
    }

    public virtual void RunRotate(Vector3 pos, float fromRot, float toRot)
    {
        Reset();

        fromData.position = pos;
        toData.position = pos;

        fromData.rotate = fromRot;
        toData.rotate = toRot;

        Init();
    }

    public virtual void RunScale(Vector3 pos, Vector3 fromScale, Vector3 toScale)
    {
        Reset();

        fromData.position = pos;
        toData.position = pos;

        fromData.scale = fromScale;
        toData.scale = toScale;

        Init();
    }

    public virtual void RunAlpha(Vector3 pos, float fromAlpha, float toAlpha)
    {
        Reset();

        fromData.position = pos;
        toData.position = pos;

        fromData.alpha = fromAlpha;
        toData.alpha = toAlpha;

        Init();
    }

    void Update()
    {
        if (!isActive) return;

        // There is no return after completion. This frame still applies a delta of at least 1, and
        // the Lerps clamp it, so the effect ends exactly on the target values.
        if (elapsed >=  timeToAnimation)
        {
            isActive = false;
            if (onComplete != null) onComplete.Invoke();
            if (destroyOnDone) gameObject.Recycle();
        }

        // delta is the share of the time used: with timeToAnimation 0.5, after 0.25 seconds it is
        // 0.5. Because elapsed grows after the updates, the first frame shows the start state.
        float delta = elapsed / timeToAnimation;
        // Parts whose start and end are equal, such as the position in RunRotate, are never
        // touched after Init.
        if (fromData.position != toData.position)
        {
            UpdatePosition(delta);
        }

        if (fromData.rotate != toData.rotate)
        {
            UpdateRotate(delta);
        }

        if (fromData.scale != toData.scale)
        {
            UpdateScale(delta);
        }

        if (fromData.alpha != toData.alpha)
        {
            UpdateAlpha(delta);
        }

        elapsed += Time.deltaTime;

        
    }

    public virtual void UpdatePosition(float delta)
    {
        if (space == Space.World)
            transform.position = Vector3.Lerp(fromData.position, toData.position, delta);
        else transform.localPosition = Vector3.Lerp(fromData.position, toData.position, delta);
    }

    public virtual void UpdateRotate(float delta)
    {
        if (space == Space.World)
            transform.eulerAngles = (Vector3.forward * Mathf.Lerp(fromData.rotate, toData.rotate, delta));
        else transform.localEulerAngles = (Vector3.forward * Mathf.Lerp(fromData.rotate, toData.rotate, delta)); ;
    }

    public virtual void UpdateScale(float delta)
    {
        transform.localScale = Vector3.Lerp(fromData.scale, toData.scale, delta); ;
    }

    public virtual void UpdateAlpha(float delta)
    {
        if (mainSprite) mainSprite.SetAlpha(Mathf.Lerp(fromData.alpha, toData.alpha, delta));
    }
}
