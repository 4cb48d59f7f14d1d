// Stand-in for DOTween's delegates and enums (DG.Tweening): callbacks, getters/setters, loop and rotate modes.
namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>Restart: each loop starts over; Yoyo: every second loop runs backwards; Incremental: each loop adds the change again.</summary>
    public enum LoopType { Restart = 0, Yoyo = 1, Incremental = 2 }

    /// <summary>Fast: shortest way (each angle within 180 degrees); FastBeyond360: the given angles as they are.</summary>
    public enum RotateMode { Fast = 0, FastBeyond360 = 1 }

    /// <summary>Which characters DOText shows where the new text is not yet revealed.</summary>
    public enum ScrambleMode { None = 0, All = 1, Uppercase = 2, Lowercase = 3, Numerals = 4, Custom = 5 }
}
