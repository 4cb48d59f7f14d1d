/*
 * Tweens a camera, a sprite and a material between palette colours with DOTween, and can switch
 * them to a flat green-screen colour. Palettes and settings sit in statics that Init fills from
 * its arguments or from the serialized arrays. CheckToChange counts calls and advances to the next
 * palette entry every few calls, and DoColor runs the tweens. The instance set in Awake must exist
 * before the static methods run.
 */
using DG.Tweening;
using UnityEngine;

public class UIBackgroundColor : MonoBehaviour
{
    [SerializeField] private Camera targetCamera;
    [SerializeField] private SpriteRenderer targetSprite;
    [SerializeField] private Material targetMaterial;
    [SerializeField] private ParticleSystem targetParticle;
    
    [SerializeField] private int centerAlpha = 65;
    [SerializeField] private Color[] centerColors = { new Color32(0,165,185,255) }; 
    static Color[] CenterColors;
    [SerializeField] private Color[] mainColors = { new Color32(50,0,110, 255) };
    static Color[] MainColors;
    
    [Header("Green Screen")]
    [SerializeField] private Color greenScreenColor = new Color32(0, 100,0, 255);
    [SerializeField] private GameObject[] greenScreenHide;
    
    private static float timeAnimation = 0.5f;
    private static int stepCount = 5;
    private static int stepColorChange = 5;
    /// <summary>
    /// Incremented before use, so the first change picks entry 5 modulo the center palette length.
    /// </summary>
    private static int nextColorIndex = 4;
    [SerializeField] private static bool isGreenScreen = false;

    
    static UIBackgroundColor instance;

    private void Awake()
    {
        instance = this;

        for (int i = 0; i < centerColors.Length; i++)
        {
            // Bakes centerAlpha into the serialized center colours; ColorByIndex applies the
            // current alpha again when they are used.
            centerColors[i] = ColorToAlpha(centerColors[i]);
        }
        
        Init(null, null, centerAlpha);
    }

    public void SetGreenScreen()
    {
        // Each call toggles the mode, and the listed objects are hidden while it is on.
        isGreenScreen = !isGreenScreen;
        
        foreach (var go in greenScreenHide)
        {
            if(!go) continue;
            
            go.SetActive(!isGreenScreen);
        }
        
        if (isGreenScreen)
        {
            if (targetCamera) targetCamera.DOColor(greenScreenColor, 0);
            if(targetSprite) targetSprite.DOColor(greenScreenColor, 0);
            if(targetMaterial) targetMaterial.DOColor(greenScreenColor, 0);
        }
        else
        {
            // Leaving the mode forces a step to the next palette entry.
            CheckToChange(true, 0.25f);
        }
    }

    public static void Init(Color[] cColors, Color[] mColors, int cAlpha = 200, int stepChange = 5)
    {
        if (instance == null)
        {
            Debug.LogError("[UIBackgroundColor] not INSTANCED");
            return;
        }
        
        // A null array falls back to the serialized palette, so the Init call in Awake uses the
        // Inspector colours.
        if (cColors == null)
        {
            CenterColors = instance.centerColors;
        }
        else
        {
            CenterColors = cColors;
        }
        if (mColors == null)
        {
            MainColors = instance.mainColors;
        }
        else
        {
            MainColors = mColors;
        }
        instance.centerAlpha = cAlpha;
        stepColorChange = stepChange;
    }

    public static void CheckToChange(bool force = false, float timeAnim = 0.25f)
    {
        if (instance == null)
        {
            Debug.LogError("[UIBackgroundColor] NULL");
            return;
        }
        
        stepCount++;
        // Unless forced, a change happens only when the counter modulo stepColorChange equals the
        // center palette length minus one; with one center colour and stepColorChange 5, the
        // counter runs from 6 to 10 and changes at 10, then resets, so every fifth call changes
        // colour.
        if (stepCount % stepColorChange != CenterColors.Length - 1 && !force) return;
        stepCount = 0;
        nextColorIndex++;
        DoColor(nextColorIndex%CenterColors.Length, timeAnim);
    }

    public static void Set(int index, float timeAnim = 0)
    {
        // Wraps by the main palette only and leaves nextColorIndex alone, so ColorCurrent keeps
        // reporting the choice made by CheckToChange.
        DoColor(index%MainColors.Length, timeAnim);
    }
    
    public static void  DoColor(int index = 0, float timeAni = 0)
    {
        if (isGreenScreen) return;
        
        // ColorByIndex wraps the same index to the CenterColors, which may be fewer.
        if (index >= MainColors.Length) index = 0;

        if (timeAni == 0) timeAni = timeAnimation;
        
        if (instance.targetParticle) instance.targetParticle.Emit(1);
        // The camera gets the main colour, while the sprite and material get the center colour at
        // centerAlpha, tweened 10% longer with delays staggered by 0.01 s.
        if (instance.targetCamera) instance.targetCamera.DOColor(MainColors[index], timeAni).SetDelay(.01f);
        if (instance.targetSprite) instance.targetSprite.DOColor(ColorByIndex(index), timeAni * 1.1f).SetDelay(.02f);
        if (instance.targetMaterial) instance.targetMaterial.DOColor(ColorByIndex(index), timeAni * 1.1f).SetDelay(.03f);
    }

    public static Color ColorByIndex(int index, float alpha = -1)
    {
        return ColorToAlpha(CenterColors[index % CenterColors.Length], alpha);
    }
    
    public static Color ColorToAlpha(Color color, float alpha = -1)
    {
        // A negative alpha selects centerAlpha, e.g. 65 gives 65/255 ≈ 0.25.
        return new Color(color.r, color.g, color.b, alpha >= 0 ? alpha : (float)instance.centerAlpha / 255);
    }

    public static Color ColorCurrent
    {
        get
        {
            // Before Init has set the palette, this returns a nearly opaque white.
            if(CenterColors != null)
            {
                int i = nextColorIndex % CenterColors.Length;
                return CenterColors[i];
            }
            else
            {
                return new Color32(255, 255,255, 240);
            }
        }
    }
}
