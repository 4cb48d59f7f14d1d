/*
 * Moves an effect along a quadratic Bézier curve from its start to its end position, bending
 * through a control point offset from the start. Init turns the direction setting into that
 * offset, and UpdatePosition, called each frame by the base class, evaluates the curve.
 * SetTopOfBezier and SetOffset must be called before the Run call that triggers Init.
 */
using UnityEngine;

public enum BezierDirection
{
    RANDOM = 0,
    UP,
    DOWN,
    LEFT,
    RIGHT,
    CUSTOM
};

public class BezierEffectScript : EffectScript
{
    public BezierDirection bezierDirection;
    public float offsetMin = 2.5f;
    public float offsetMax = 5.0f;

    Vector3 topOfBeizer;

    void OnDisable()
    {
        // Settings go back to defaults for the next use. CUSTOM is cleared too, so a reused effect
        // needs SetTopOfBezier again.
        bezierDirection = BezierDirection.RANDOM;
        offsetMin = 2.5f;
        offsetMax = 5.0f;
    }

    public BezierEffectScript SetOffset(float min, float max)
    {
        offsetMin = min;
        offsetMax = max;
        return this;
    }

    public BezierEffectScript SetTopOfBezier(Vector3 top)
    {
        bezierDirection = BezierDirection.CUSTOM;
        topOfBeizer = top;
        return this;
    }

    public override void Init()
    {
        base.Init();
        // Integer Range excludes its upper bound, so 1 to 4 gives UP, DOWN, LEFT or RIGHT, never
        // CUSTOM.
        if (bezierDirection == BezierDirection.RANDOM) bezierDirection = (BezierDirection)UnityEngine.Random.Range(1, 5);
        switch (bezierDirection)
        {
            case BezierDirection.UP: topOfBeizer = Vector3.up * UnityEngine.Random.Range(offsetMin, offsetMax); break;
            case BezierDirection.DOWN: topOfBeizer = Vector3.down * UnityEngine.Random.Range(offsetMin, offsetMax); break;
            case BezierDirection.LEFT: topOfBeizer = Vector3.left * UnityEngine.Random.Range(offsetMin, offsetMax); break;
            case BezierDirection.RIGHT: topOfBeizer = Vector3.right * UnityEngine.Random.Range(offsetMin, offsetMax); break;
            case BezierDirection.CUSTOM: break;
            default: topOfBeizer = Vector3.up; break;
        }
        
    }

    public override void UpdatePosition(float delta)
    {
        // The top is added to the start position, so it is an offset, not an absolute point.
        if (space == Space.World)
            transform.position = CalculateQuadraticBezierPoint(delta, fromData.position, (fromData.position + topOfBeizer), toData.position);
        else transform.localPosition = CalculateQuadraticBezierPoint(delta, fromData.position, (fromData.position + topOfBeizer), toData.position);
    }

    /// <summary>
    /// The point at t: (1-t)²·p0 + 2(1-t)t·p1 + t²·p2.
    /// </summary>
    private Vector3 CalculateQuadraticBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2)
    {
        float u = 1 - t;
        float tt = t * t;

        Vector3 p = u * u * p0;
        p += 2 * u * t * p1;
        p += tt * p2;

        // At t 0.99 the point is 0.0001 of p0, 0.0198 of p1 and 0.9801 of p2, so it can still be
        // off the end; the snap puts it exactly on p2 for the last frames.
        if (Vector3.Magnitude(p - p2) > 0.05f && t >= 0.99f)
        {
            p = p2;
        }

        return p;
    }
}
