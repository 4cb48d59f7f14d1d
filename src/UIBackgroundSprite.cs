using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Cross-fades the main and sub sprite renderers through sprites loaded from Resources by
/// "resourcesPath/name".
/// </summary>
public class UIBackgroundSprite : MonoBehaviour
{
    [SerializeField] private SpriteRenderer spriteRendererMain;
    [SerializeField] private SpriteRenderer spriteRendererSub;
    [SerializeField] private string resourcesPath;
    [SerializeField] private string[] spritesListMain;
    [SerializeField] private string[] spritesListSub;
    
    [SerializeField, Range(0, 1)] private float spriteAlpha = 1;

    private int currentIndex;

    public void Set(int index, float timeAnimation = 0.5f, float timeDelay = 0.1f, Action onHide = null, Action onDone = null)
    {
        // The wrapped index also becomes the position that Next advances from; a negative index
        // counts back from the end.
        currentIndex = index % spritesListMain.Length;
        if(currentIndex < 0) currentIndex += spritesListMain.Length;
        DoChange(currentIndex, timeAnimation, timeDelay, onHide, onDone);
    }
    
    public void Next(float timeAnimation = 0.5f, float timeDelay = 0.1f, Action onHide = null, Action onDone = null)
    {
        currentIndex++;
        DoChange(currentIndex, timeAnimation, timeDelay, onHide, onDone);
    }

    public void DoChange(int index, float timeAnimation = 0.5f, float timeDelay = 0.1f, Action onHide = null, Action onDone = null)
    {
        if(spriteRendererMain && spritesListMain != null)
        {
            // Past the end of the list the index and the position wrap to 0, so repeated Next calls
            // cycle through the sprites.
            if(index >= spritesListMain.Length) index = currentIndex = 0;
            // Fades up over a quarter of timeAnimation, waits timeDelay, fades out over half, then
            // fades in over the last quarter. With 0.5 and 0.1 this takes 0.125 + 0.1 + 0.25 +
            // 0.125 = 0.6 s.
            spriteRendererMain.DOFade(1, timeAnimation*0.25f).OnComplete(delegate
            {
                spriteRendererMain.DOFade(0, timeAnimation*0.5f).SetDelay(timeDelay).OnComplete(delegate
                {
                    onHide?.Invoke();
                    // The sprite is swapped while fully transparent, so the change is hidden.
                    Sprite s = Resources.Load<Sprite>(resourcesPath + "/" + spritesListMain[index]);
                    // If no sprite is found at that path, the current sprite stays.
                    if(s != null) spriteRendererMain.sprite = s;
                    spriteRendererMain.DOFade(spriteAlpha, timeAnimation * 0.25f).OnComplete(delegate
                    {
                        onDone?.Invoke();
                    });
                });
            });
        }
        if(spriteRendererSub && spritesListSub != null)
        {
            // A shorter sub list shows its first sprite past its end; the index and position stay.
            int subIndex = index >= spritesListSub.Length ? 0 : index;
            spriteRendererSub.DOFade(1, timeAnimation*0.25f).OnComplete(delegate
            {
                spriteRendererSub.DOFade(0, timeAnimation*0.5f).SetDelay(timeDelay).OnComplete(delegate
                {
                    // onHide runs once per renderer, so twice when both are set. onDone comes only
                    // from the main renderer.
                    onHide?.Invoke();
                    Sprite s = Resources.Load<Sprite>(resourcesPath + "/" + spritesListSub[subIndex]);
                    if(s != null) spriteRendererSub.sprite = s;
                    spriteRendererSub.DOFade(spriteAlpha, timeAnimation * 0.25f);
                });
            });
        }
    }
}
