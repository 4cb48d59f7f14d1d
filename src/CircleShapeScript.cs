/*
 * Draws a growing circular arc on a SpriteShape spline, sweeping it in 90-degree quarters that are
 * each approximated by one cubic Bézier. Init stores the shape kind, radius, speed and callback,
 * then Reset rebuilds the spline as a two-point stub at the bottom of the circle and computes the
 * first quarter's control points. Play sets the active flag, and LateUpdate then runs UpdateShape
 * each frame. UpdateShape splits the current Bézier at the progress point to move the spline's tip
 * along the arc. When a quarter fills, the state shifts to the next quarter and a point is
 * inserted; reaching the target stops the sweep and invokes the callback.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Experimental.U2D;
using UnityEngine.U2D;

public class CircleShapeScript : MonoBehaviour
{
    public float radius = 3.0f; // circle radius
    public float speed = 1.0f; // circle's angle velocity (angle per second)
    public float direction = 1; // 1 for counter-clockwise, -1 for clockwise

    public SpriteShapeController spriteShapeController;

    public SpriteShapeRenderer spriteShapeRenderer;

    //设置当前图形形状为正常，缩小，放大
    public ShapeKind shapeKind;

    //移入入口的距离
    public float splineHeight = 0.5f;

    /// <summary>
    /// 缩放时图形移动速度
    /// </summary>
    public float scaleSpeed = 3.0f;

    /// <summary>
    /// 缩放时图形的大小到距离对应线段新建的比率
    /// </summary>
    public float scaleTimeToMoveZ = 0.5f;

    /// <summary>
    /// 当前图形线段所占角度
    /// </summary>
    public float angleWeight;

    /// <summary>
    /// Invoked when UpdateShape sees the target angle reached; may be null.
    /// </summary>
    private System.Action onCompleted;
    
    private Spline spline;
    /// <summary>
    /// Index of the spline point that follows the arc tip; the point before it sits at the start of
    /// the current quarter.
    /// </summary>
    private int splineCount;
    /// <summary>
    /// Degrees swept within the current quarter, so 90 means the quarter is complete.
    /// </summary>
    private float currentAngle;
    /// <summary>
    /// Start of the current quarter in radians, where a point lies at (sin, cos) times radius;
    /// Reset sets PI, the bottom of the circle.
    /// </summary>
    private float angleBegin;
    

    private bool active = false;
    private float kappa; // constant to approximate circle using Bézier
    private Vector3[] points; // Cached Vector3 of Spline points to avoid GC
    private MaterialPropertyBlock props;

    // Animation related
    private float moveElapsed;
    /// <summary>
    /// Animation time needed to sweep the remaining angleWeight; it shrinks by one quarter's
    /// duration each time a quarter completes.
    /// </summary>
    private float moveTotal;

    /// <summary>
    /// 原本图形行走最大的时间
    /// </summary>
    private float originMoveTotalTime;
    

    private void Awake()
    {
        spline = spriteShapeController.spline;
        points = new Vector3[4] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
        // About 0.5523, the handle length as a fraction of the radius that makes a cubic Bézier
        // closely follow a quarter circle.
        kappa = (Mathf.Sqrt(2) - 1) * 4 / 3;
        props = new MaterialPropertyBlock();
    }

    private void LateUpdate()
    {
        if(active) UpdateShape();
    }
    
    public void Reset(float angle)
    {
        active = false;
        SetColor(new Color32(255, 255, 255, 240));
        splineCount = 1;
        currentAngle = 0;
        angleBegin = Mathf.PI;
        angleWeight = angle;
        CalculateBezierPoints(angleBegin, kappa);
        // Tangent at angleBegin; for PI it is (1, 0), so the second stub point sits 0.1 units
        // right of the start point.
        Vector3 dir = new Vector3(Mathf.Sin(angleBegin - Mathf.PI / 2), Mathf.Cos(angleBegin - Mathf.PI / 2), 0);
		
        moveElapsed = 0;
        // The sweep runs at 60 * speed degrees per second: angleWeight 90 with speed 1 gives 1.5
        // seconds.
        moveTotal = angleWeight / (60f * speed);
        originMoveTotalTime = moveTotal;
        spline.isOpenEnded = true; // return false to make the path a closed loop
        int pointCount = spline.GetPointCount();
		
        // Keeps the first two points, resetting them to the stub, and removes the others from the
        // end; a spline with fewer than two points is not extended.
        for(int i = 0; i < pointCount; ++i)
        {
            if(i < 2)
            {
                spline.SetPosition(i, points[0] + (float)i * dir * 0.1f);
                spline.SetTangentMode(i, ShapeTangentMode.Continuous);
                spline.SetLeftTangent(i, Vector3.zero);
                spline.SetRightTangent(i, Vector3.zero);
                spline.SetHeight(i, splineHeight);
            }
            else
            {
                spline.RemovePointAt(spline.GetPointCount() - 1);
            }
        }
        
        // Non-normal shapes start offset on Z and are tweened back to 0 by Play.
        if (shapeKind == ShapeKind.NORMAL)
        {
            transform.SetLocalZ(0);
        }
        else if (shapeKind == ShapeKind.ZOOMIN)
        {
            transform.SetLocalZ(-GameController.LightBeginZ * 2);
        }
        else if (shapeKind == ShapeKind.ZOOMOUT)
        {
            transform.SetLocalZ(GameController.LightBeginZ);
        }
    }

    public void Init(ShapeKind kind, float r, float s, float a, Action onComp = null)
    {
        shapeKind = kind;
        radius = r;
        speed = s;
        onCompleted = onComp;
        
        Reset(a);
    }
    
    public void Play()
    {
        // Multiplying by direction makes this test mean "at or past the target" for either
        // winding, so a finished shape stays idle until Reset.
        if( direction * (currentAngle - angleWeight) >= 0) return;
        active = true;

        if (shapeKind != ShapeKind.NORMAL)
        {
            // Moves Z to 0 over scaleTimeToMoveZ of the full time after an equal delay: with 0.5
            // and 1.5 s it waits 0.75 s, then moves for 0.75 s. Each Play call starts another
            // tween.
            transform.DOLocalMoveZ(0, scaleTimeToMoveZ * originMoveTotalTime).SetDelay(scaleTimeToMoveZ * originMoveTotalTime);
        }
    }

    public void Pause()
    {
        active = false;
    }
    
    private void UpdateShape()
    {
        if (shapeKind != ShapeKind.NORMAL)
        {
            // Scaled shapes advance scaleSpeed times faster, so they finish before moveTotal real
            // seconds.
            moveElapsed += Time.smoothDeltaTime * scaleSpeed; // update elapsed time   
        }
        else
        {
            moveElapsed += Time.smoothDeltaTime;
        }
        
        // Mathf.Lerp clamps its fraction to [0, 1], so currentAngle stays between 0 and
        // angleWeight.
        currentAngle = Mathf.Lerp(0, angleWeight, moveElapsed / moveTotal); // calculate current angle
		
        // A quarter spans 90 degrees, so t runs from 0 to 1 across it.
        float t = currentAngle / 90; // t for Bézier interpolation
        // De Casteljau split at t: points[0], p1, pa and curvePoint are the control points of the
        // part already drawn, and pb is the tip's handle toward the rest.
        Vector3 p1 = (points[1] - points[0]) * t + points[0];
        Vector3 p2 = (points[2] - points[1]) * t + points[1];
        Vector3 p3 = (points[3] - points[2]) * t + points[2];
        Vector3 pa = (p2 - p1) * t + p1;
        Vector3 pb = (p3 - p2) * t + p2;
        Vector3 curvePoint = Vector3.zero;
        if(t < 1)
        {
            // curvePoint is the point at t; pa and pb are the split handles on either side of
            // it.
            curvePoint = (pb - pa) * t + pa;
            try
            {
                // Giving the previous point a right handle toward p1 and the tip a left handle
                // toward pa makes the segment between them trace exactly the drawn part of the
                // quarter.
                spline.SetPosition(splineCount - 1, points[0]); // set last handle's right tangent point
                spline.SetRightTangent(splineCount - 1, p1 - spline.GetPosition(splineCount - 1));

                spline.SetPosition(splineCount, curvePoint); // set new handle's position
                spline.SetLeftTangent(splineCount, pa - spline.GetPosition(splineCount));
                spline.SetRightTangent(splineCount, pb - spline.GetPosition(splineCount));
            }
            catch (ArgumentException ex)
            {
                Debug.Log("Update Shape throw " + ex.Message + " " + ex.StackTrace);
                // A failed spline write stops the sweep without invoking onCompleted.
                active = false;
            }

        }
        else
        {
            // if splineCount > 3 it means we already have 360 degree spline points. End it.
            if(splineCount >= 4) active = false;
			
            // At t = 1, pa equals points[2] and pb equals points[3], so the tip lands on the
            // quarter's end with its left handle toward points[2].
            curvePoint = points[3];
            try
            {
                spline.SetPosition(splineCount, curvePoint); // finish spline points for 90 degree
                spline.SetLeftTangent(splineCount, pa - spline.GetPosition(splineCount));
                spline.SetRightTangent(splineCount, pb - spline.GetPosition(splineCount));
            }
            catch (ArgumentException ex)
            {
                Debug.Log("Update Shape throw " + ex.Message + " " + ex.StackTrace);
                active = false;
            }

            // we need to go to next circle spline point
            if (active)
            {
                // Shifts the timeline by one quarter so the next Lerp restarts near 0: with
                // angleWeight 200 and speed 1, moveTotal goes from 3.33 to 1.83 and angleWeight to
                // 110, keeping 60 degrees per second.
                moveTotal -= 90f / (60f * speed);
                moveElapsed -= 90f / (60f * speed);
                currentAngle -= 90.0f;
                angleBegin -= direction * Mathf.PI / 2.0f;
                angleWeight -= direction * 90.0f;
                CalculateBezierPoints(angleBegin, kappa);
                splineCount++;
				
                // The new point becomes the moving tip; it starts 0.1 units along the next
                // quarter's start tangent and is placed on the arc next frame.
                InsertNewPointToShape(curvePoint, splineCount);
            }
        }

        // stop animation here. Shape animation is done.
        if(direction * (currentAngle - angleWeight) >= 0 )
        {
            // Clearing active stops LateUpdate from calling again, so the callback fires once per
            // finished sweep.
            active = false;
            onCompleted?.Invoke();
        }
    }

    private void SetColor(Color c)
    {
        spriteShapeRenderer.material.color = c;
    }
    
    private void InsertNewPointToShape(Vector3 lastPos, int index)
    {
        Vector3 dir = new Vector3(Mathf.Sin(angleBegin - Mathf.PI / 2), Mathf.Cos(angleBegin - Mathf.PI / 2), 0);
		
        spline.InsertPointAt(index, lastPos + dir * 0.1f);
        spline.SetHeight(index, splineHeight);
        spline.SetTangentMode(index, ShapeTangentMode.Continuous);
        spline.SetLeftTangent(index, Vector3.zero);
        spline.SetRightTangent(index, Vector3.zero);
    }
    
    private Vector3 CalculateQuadricBezierPoint(float t, Vector3[] ps)
    {
        if (ps.Length < 4)
        {
            throw new Exception("Points is not enough to CalculateQuadricBezierPoint");
        }
        //ps => p0 p1 p2 p3   贝塞尔曲线工式
        float u = 1 - t;
        float tt = t * t;
        float uu = u * u;
        float ttt = t * t * t;
 
        // Cubic Bernstein form: (1-t)^3 p0 + 3(1-t)^2 t p1 + 3(1-t) t^2 p2 + t^3 p3.
        Vector3 p = uu * u * ps[0];
        p += 3 * uu * t * ps[1];
        p += 3 * u * tt * ps[2];
        p += ttt * ps[3];
        // For t of 1 or more the end point is returned instead of an extrapolated one.
        if (t >= 1)
        {
            p = ps[3];
        }
        return p;
    }
    
    // calculate Bézier points to approximate circle
    private void CalculateBezierPoints(float angle, float k) 
    {
        float a0 = angle;
        float s0 = Mathf.Sin(a0);
        float c0 = Mathf.Cos(a0);
        // The quarter's end lies 90 degrees away; with direction 1 and angle PI it is PI/2, the
        // point (radius, 0).
        float a3 = angle - direction * Mathf.PI / 2.0f;
        float s3 = Mathf.Sin(a3);
        float c3 = Mathf.Cos(a3);

        points[0] = new Vector3(s0, c0, 0) * radius;
        points[3] = new Vector3(s3, c3, 0) * radius;
        // Each handle is its endpoint plus k times the other endpoint's unit vector, which for a
        // 90-degree arc is the tangent direction at that endpoint.
        points[1] = new Vector3(s0 + s3 * k, c0 + c3 * k, 0) * radius;
        points[2] = new Vector3(s0 * k + s3, c0 * k + c3, 0) * radius;
    }
}
