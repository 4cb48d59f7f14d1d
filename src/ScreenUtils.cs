using UnityEngine;

public static class ScreenUtils
{

    /// <summary>
    /// Zero means "not yet measured"; both values are computed once from Camera.main and then kept.
    /// </summary>
    private static float height = 0, width = 0;

    /// <summary>
    /// Unit: meter
    /// </summary>
    /// <returns></returns>
    public static float getHeight()
    {
        if (height == 0)
        {
            height = 2 * Camera.main.orthographicSize;
        }
        return height;
    }

    /// <summary>
    /// Unit: meter
    /// </summary>
    /// <returns></returns>
    public static float getWidth()
    {
        if (width == 0)
        {
            width = Camera.main.aspect * getHeight();
        }
        return width;
    }

    /// <summary>
    /// Unit: px
    /// </summary>
    /// <returns></returns>
    public static float getPixelWidth()
    {
        // Aspect times pixel height gives the pixel width, e.g. 1.5 × 800 = 1200.
        return Camera.main.aspect * Camera.main.pixelHeight;
    }

    /// <summary>
    /// Unit: px
    /// </summary>
    /// <returns></returns>
    public static float getPixelHeight()
    {
        return Camera.main.pixelHeight;
    }

}
