using UnityEngine;

/// <summary>
/// Shorthands on Transform and RectTransform. 2D rotation is the z angle in degrees; reading it
/// gives a signed angle in (-180, 180].
/// </summary>
public static class TransformExtensions
{
    public static void SetLocalY(this Transform t, float y)
    {
        Vector3 p = t.localPosition;
        t.localPosition = new Vector3(p.x, y, p.z);
    }

    public static void SetLocalZ(this Transform t, float z)
    {
        Vector3 p = t.localPosition;
        t.localPosition = new Vector3(p.x, p.y, z);
    }

    public static float GetLocalPosY(this Transform t)
    {
        return t.localPosition.y;
    }

    public static void SetLocalPosition(this Transform t, Vector3 position)
    {
        t.localPosition = position;
    }

    /// <summary>The world position.</summary>
    public static Vector3 GetPosition(this Transform t)
    {
        return t.position;
    }

    /// <summary>Sets the world x and y, keeping z.</summary>
    public static void updatePosition(this Transform t, float x, float y)
    {
        t.position = new Vector3(x, y, t.position.z);
    }

    /// <summary>Sets the world y, keeping x and z.</summary>
    public static void updatePositionY(this Transform t, float y)
    {
        Vector3 p = t.position;
        t.position = new Vector3(p.x, y, p.z);
    }

    /// <summary>Sets the local x and y, keeping z.</summary>
    public static void updateLocalPosition(this RectTransform t, float x, float y)
    {
        t.localPosition = new Vector3(x, y, t.localPosition.z);
    }

    public static void SetScale(this Transform t, float scale)
    {
        t.localScale = new Vector3(scale, scale, scale);
    }

    public static void SetScale(this Transform t, float x, float y)
    {
        t.localScale = new Vector3(x, y, t.localScale.z);
    }

    /// <summary>Sets the z angle, of the local rotation (Self) or the world rotation (World).</summary>
    public static void SetRotation2D(this Transform t, float angle, Space space = Space.Self)
    {
        if (space == Space.World)
        {
            t.rotation = Quaternion.Euler(0, 0, angle);
        }
        else
        {
            t.localRotation = Quaternion.Euler(0, 0, angle);
        }
    }

    public static float GetRotation2D(this Transform t, Space space = Space.Self)
    {
        float z = (space == Space.World ? t.eulerAngles : t.localEulerAngles).z;
        z %= 360f;
        if (z > 180f) z -= 360f;
        else if (z <= -180f) z += 360f;
        return z;
    }

    /// <summary>Sets the local x and y angles, keeping z (a tilt).</summary>
    public static void SetRotation(this Transform t, Vector2 angles)
    {
        t.localEulerAngles = new Vector3(angles.x, angles.y, t.localEulerAngles.z);
    }

    /// <summary>Destroys every child (at the end of the frame, as Destroy does).</summary>
    public static void ClearChild(this Transform t)
    {
        for (int i = t.childCount - 1; i >= 0; i--)
        {
            Object.Destroy(t.GetChild(i).gameObject);
        }
    }
}
