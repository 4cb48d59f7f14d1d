using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Colour shorthands on UI graphics (Image, Text) and sprite renderers.
/// </summary>
public static class ColorExtensions
{
    public static void SetAlpha(this Graphic graphic, float alpha)
    {
        Color c = graphic.color;
        graphic.color = new Color(c.r, c.g, c.b, alpha);
    }

    public static void SetAlpha(this SpriteRenderer renderer, float alpha)
    {
        Color c = renderer.color;
        renderer.color = new Color(c.r, c.g, c.b, alpha);
    }

    public static void SetColor(this SpriteRenderer renderer, Color color)
    {
        renderer.color = color;
    }
}
