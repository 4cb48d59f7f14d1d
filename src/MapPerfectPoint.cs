/*
 * Controls a map's perfect-timing marker, which has a normal and a small sprite variant. SetKind
 * chooses which one shows, SetRotation and SetYPosition place the group, and Disappear grows and
 * fades whichever variant isSmall selects.
 */
using DG.Tweening;
using UnityEngine;

public class MapPerfectPoint : MonoBehaviour
{
    public MapScript map;
    public Transform perfectGroupTransform;
    public SpriteRenderer normalSprite;
    public SpriteRenderer smallSprite;

    private bool isSmall = false;

    public void Run()
    {
        isSmall = true;
        // The marker group is hidden on the end map.
        perfectGroupTransform.gameObject.SetActive(!map.mapState.isEnd);
    }

    public void SetRotation(float r)
    {
        perfectGroupTransform.SetRotation2D(r, Space.Self);
    }

    public void SetYPosition(float y)
    {
        if (normalSprite)
        {
            normalSprite.transform.SetLocalY(y);
            // Scale and alpha are restored here because Disappear leaves a sprite enlarged and
            // fully faded.
            normalSprite.transform.SetScale(1f);
            normalSprite.SetAlpha(1f);
        }

        if (smallSprite)
        {
            smallSprite.transform.SetLocalY(y);
            smallSprite.transform.SetScale(1f);
            smallSprite.SetAlpha(1f);
        }
    }

    public void SetKind(bool small)
    {
        isSmall = small;

        if (normalSprite)
        {
            normalSprite.gameObject.SetActive(!isSmall);
        }

        if (smallSprite)
        {
            smallSprite.gameObject.SetActive(isSmall);
        }
    }

    public void Disappear()
    {
        // The normal sprite grows to twice its size and the small one to 1.5 times; both fade out
        // over 0.3 s.
        if (!isSmall)
        {
            if (normalSprite)
            {
                normalSprite.transform.DOScale(2f, .3f);
                normalSprite.DOFade(0f, .3f);
            }
        }
        else
        {
            if (smallSprite)
            {
                smallSprite.transform.DOScale(1.5f, .3f);
                smallSprite.DOFade(0f, .3f);
            }
        }
    }
}
