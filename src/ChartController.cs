/*
 * Draws an array of values as a LineRenderer polyline centred in the chart's RectTransform, with
 * marker objects at stage/level points and sparse index labels along the x axis. Awake reads the
 * chart size. setData then derives the scales that calcPos uses and draws the line, markers and
 * labels.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class ChartController : MonoBehaviour
{
    private LineRenderer line;

    [SerializeField] private float height, width;

    [SerializeField] private GameObject prefPoint, prefTextAxis;

    [SerializeField] private Transform tfPoints, tfAxis;

    /// <summary>
    /// Pixels per value index (x) and per value unit (y), set only by setData and read by every
    /// calcPos call.
    /// </summary>
    private float rateX, rateY;

    private void Awake()
    {
        line = GetComponentInChildren<LineRenderer>();

        var rtb = GetComponent<RectTransform>();
        height = rtb.sizeDelta.y;
        width = rtb.sizeDelta.x;

        // Logs when either side is zero, which gives a flat or collapsed chart.
        if (height <= 0 || width <= 0)
            Debug.LogError("[ChartController] size of chart is zero!");
    }

    Vector3[] convertToPoints(float[] values)
    {
        var points = new Vector3[values.Length];
        for (var i = 0; i < points.Length; i++)
        {
            points[i] = calcPos(i, values[i]);
        }

        return points;
    }

    /// <summary>
    /// Puts the origin at the chart centre: width 500 and 10 values give rateX 50, so i = 3 lands
    /// at 150 - 250 = -100.
    /// </summary>
    Vector3 calcPos(int i, float j)
    {
        var x = this.rateX * i - this.width / 2;
        var y = rateY * j - this.height / 2;

        return new Vector3()
        {
            x = x,
            y = y
        };
    }


    void drawPoints(List<StageLevel> stageLevels)
    {
        var points = convertToMainPoints(stageLevels);
        tfPoints.ClearChild();
        for (var i = 0; i < points.Count; i++)
        {
            var obj = Instantiate(prefPoint, tfPoints);
            obj.name = "point " + i;
            obj.GetComponent<RectTransform>().localPosition = points[i];
        }
    }

    List<Vector3> convertToMainPoints(List<StageLevel> stageLevels)
    {
        var points = new List<Vector3>();
        for (var i = 0; i < stageLevels.Count; i++)
        {
            // stage is used as the x index, so a marker sits above the line point whose index
            // equals its stage.
            var t = calcPos(stageLevels[i].stage, stageLevels[i].level);
            points.Add(t);
        }

        return points;
    }

    void drawAxis(Vector3[] points)
    {
        tfAxis.ClearChild();
        // Keeps the labels to about 25: 60 points give step 3, so labels go at 0, 3, ..., 57.
        var step = points.Length / 25 + 1;

        for (var i = 0; i < points.Length; i += step)
        {
            var obj = Instantiate(prefTextAxis, tfAxis);
            obj.name = "axis " + i;

            obj.GetComponent<RectTransform>().updateLocalPosition(points[i].x, -10f);
            var text = obj.GetComponent<Text>();
            text.text = "" + i;
        }
    }

    public void setData(List<StageLevel> stageLevels, float[] values)
    {
        // The scales must be set before any drawing. Max on an empty array throws
        // InvalidOperationException, which the popup's handlers catch and log.
        this.rateX = this.width / values.Length;
        this.rateY = height / values.Max();

        var points = convertToPoints(values);
        line.positionCount = points.Length;
        line.SetPositions(points);

        drawPoints(stageLevels);
        drawAxis(points);
    }

    public void clear()
    {
        line.positionCount = 0;
        tfPoints.ClearChild();
        tfAxis.ClearChild();

    }
}
