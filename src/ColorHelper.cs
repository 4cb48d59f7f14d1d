/*
 * Keeps static registries of UI Images and Texts that follow a shared accent colour or accent
 * gradient, and builds rich-text colour tags from that accent. Add colours an element at once and
 * records it as ColorData. UpdateColor later drops destroyed entries and recolours every recorded
 * one; it runs from Start and from both property setters. The accent values live on the instance
 * set in Awake, and while no instance exists the getters return built-in defaults and the setters
 * do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ColorHelper : MonoBehaviour
{
    public static ColorHelper instance;

    /// <summary>
    /// Static, so entries are kept independently of any instance; each ColorData here holds only an
    /// Image.
    /// </summary>
    public static List<ColorData> images = new List<ColorData>();
    public static List<ColorData> texts = new List<ColorData>();
    
    [SerializeField] private Color accentColor = new Color32(200,10,0,255);
    public static Color AccentColor
    {
        get
        {
            // A default all-zero Color counts as unset and yields the built-in accent.
            if (instance != null && instance.accentColor != new Color()) return instance.accentColor; 
            return new Color32(200,10,0,255);  
        }
        set
        {
            if (instance != null && instance.accentColor != value)
            {
                // An all-zero value is ignored, so UpdateColor can pass its default argument
                // through this setter without clearing the accent; a real change stores the colour
                // and recolours all registered elements.
                if (value != new Color())
                {
                    instance.accentColor = value;
                    UpdateColor(new Color());
                }
            }
        }
    }
    
    [SerializeField] private Gradient accentGradient = new Gradient(){colorKeys = new GradientColorKey[]{new GradientColorKey(new Color32(165,0,75,255), 0f), new GradientColorKey(new Color32(200, 25, 25, 255), 1f)}};
    public static Gradient AccentGradient
    {
        get
        {
            if (instance != null && instance.accentGradient != null) return instance.accentGradient;
            
            Gradient g = new Gradient();
            g.colorKeys = new GradientColorKey[]{new GradientColorKey(new Color32(165,0,75,255), 0f), new GradientColorKey(new Color32(200, 25, 25, 255), 1f)};
            return g;
        }
        set
        {
            if (instance != null && instance.accentGradient != value && value != null)
            {
                instance.accentGradient = value;
                UpdateColor();
            }
        }
    }
    
    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        UpdateColor();
    }

    /// <summary>
    /// A given colour goes through the AccentColor setter, which stores it and recolours once
    /// before this method's own loops recolour again; the default argument leaves the accent
    /// unchanged.
    /// </summary>
    public static void UpdateColor(Color color = new Color())
    {
        // Images and texts destroyed since they were added (for example on a scene change) are
        // dropped.
        images.RemoveAll(x => !x.image);
        texts.RemoveAll(x => !x.text);
        Debug.Log("UpdateColor - images: " + images.Count +"- texts: "+ texts.Count);
        AccentColor = color;
        
        foreach (var image in images)
        {
            // With a UIGradient the graphic is set to opaque white and the gradient is given
            // AccentGradient in place of the flat accent.
            if (image.gradient)
            {
                image.image.color = new Color(1, 1, 1);
                image.gradient.EffectGradient = AccentGradient;
            }
            else
            {
                // Alpha is kept as 0–255 and scaled here, e.g. 200 gives about 0.78 opacity over
                // the accent's RGB.
                image.image.color = new Color(AccentColor.r, AccentColor.g, AccentColor.b, (float)image.alpha / 255);
            }
        }
        
        foreach (var text in texts)
        {
            if (text.gradient)
            {
                text.text.color = new Color(1, 1, 1);
                text.gradient.EffectGradient = AccentGradient;
            }
            else
            {
                text.text.color = new Color(AccentColor.r, AccentColor.g, AccentColor.b, text.alpha / 255.0f);
            }
        }
    }

    public static void Add(Image image, int alpha = 255, UIGradient gradient = null)
    {
        // Null and already registered images are ignored, so registering twice keeps one entry.
        if (image == null || images.Any(x => x.image == image)) return;

        if (gradient)
        {
            image.color = new Color(1, 1, 1);
            gradient.EffectGradient = AccentGradient;
        }
        else
        {
            image.color = new Color(AccentColor.r, AccentColor.g, AccentColor.b, (float) alpha / 255);
        }
        
        // Recording the entry lets later UpdateColor calls recolour it with the same alpha and
        // gradient.
        images.Add(new ColorData(image, alpha, gradient));
    }
    
    public static void Add(Text text, int alpha = 255, UIGradient gradient = null)
    {
        if (text == null || texts.Any(x => x.text == text)) return;
        
        if (gradient)
        {
            text.color = new Color(1, 1, 1);
            gradient.EffectGradient = AccentGradient;
        }
        else
        {
            text.color = new Color(AccentColor.r, AccentColor.g, AccentColor.b, alpha / 255.0f);
        }

        texts.Add(new ColorData(text, alpha, gradient));
    }

    public static string AccentToString(string str, int alpha = 255)
    {
        // Wraps the string in a rich-text color tag whose hex value carries the accent RGB and the
        // given alpha.
        return "<color=#"+RGBConverter(AccentColor, alpha)+">"+str+"</color>";
    }
    
    public static string ColorToString(string str, Color color)
    {
        return "<color=#"+RGBConverter(color, 255)+">"+str+"</color>";
    }

    public static string RGBConverter(Color color, int alpha = 255)
    {
        // Returned unchanged if the conversion throws; the error is only logged.
        string colorHtmlString = "#BE0A00";
        try
        {
            colorHtmlString = ColorUtility.ToHtmlStringRGBA(new Color(color.r, color.g, color.b, (float) alpha / 255));
        }
        catch (Exception ex)
        {
            Debug.LogError("RGBConverter: " + ex.Message + "\n" + ex.StackTrace);
        }
        return colorHtmlString;
    }
}

/// <summary>
/// One registered element: the chosen constructor sets either image or text, and the other stays
/// null.
/// </summary>
public class ColorData
{
    public Image image;
    public Text text;
    public int alpha;
    public UIGradient gradient;

    public ColorData(Image i, int a, UIGradient g)
    {
        this.image = i;
        alpha = a;
        gradient = g;
    }
    
    public ColorData(Text t, int a, UIGradient g)
    {
        this.text = t;
        alpha = a;
        gradient = g;
    }
}
