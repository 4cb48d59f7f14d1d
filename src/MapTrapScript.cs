/*
 * Owns the spike sprite and checkpoint star of one map. Run loads the sprite for the map kind,
 * colours it, hides it on the end map, places it below the circle rim and sets its scale to zero.
 * Appear, passed by MapScript to the light shape, grows the sprite to map.trapSize, and Disappear
 * enlarges and fades it. The other methods are small setters for variant scripts, and Destroy
 * kills the sprite tweens.
 */
using DG.Tweening;
using UnityEngine;

public class MapTrapScript : MonoBehaviour
{
    public MapScript map;
    public GameObject trapGroupGO;
    public Transform trapGroupTransform;
    public SpriteRenderer trapSprite;
    public GameObject trapSpriteGO;
    public Transform trapSpriteTransform;
    public GameObject checkpointGO;
    public Transform checkpointTransform;

    public void Run()
    {
        if (map == null)
        {
            // map must be assigned because every later step reads its state, colours or timing.
            throw new System.Exception("Map Script cannot be empty!");
        }

        if (trapSprite)
        {
            LoadSprite(map.mapState.mapKind);
            trapSprite.SetColor(map.startColor);
            trapSprite.gameObject.SetActive(!map.mapState.isEnd);

            trapSpriteTransform.SetLocalY(-GameController.CircleRadius + GameController.TrapYOffset);
            // The sprite starts at zero scale so it stays invisible until Appear.
            trapSpriteTransform.SetScale(0f);
            trapSprite.SetAlpha(1f);
        }

        if (checkpointGO)
        {
            // The star sits StarYOffset above the trap line, or 0.1 on the end map.
            checkpointTransform.SetLocalY(-GameController.CircleRadius + GameController.TrapYOffset + (map.mapState.isEnd ? 0.1f : GameController.StarYOffset));
            // Stars show only on checkpoint maps and the end map.
            EnableStar(map.mapState.checkPoint != 0 || map.mapState.isEnd);
        }
    }

    public void Appear()
    {
        if (trapSprite)
        {
            trapSpriteTransform.DOKill();
            trapSpriteTransform.DOScale(map.trapSize, map.timeToAppear);
        }
    }

    public void Disappear()
    {
        if (trapSprite)
        {
            trapSpriteTransform.DOKill();
            // The sprite grows to 1.5 times over twice the appear time after 0.2 s, and the fade
            // starts once the growth is half done, so both end together. Example: timeToAppear 0.2
            // gives growth from 0.2 to 0.6 s and fade from 0.4 to 0.6 s.
            trapSpriteTransform.DOScale(map.trapSize * 1.5f, map.timeToAppear * 2).SetDelay(.2f);
            trapSprite.DOFade(0f, map.timeToAppear).SetDelay(map.timeToAppear + .2f);
        }
    }

    public void Destroy()
    {
        if (trapSprite)
        {
            trapSprite.DOKill();
            trapSpriteTransform.DOKill();
        }
    }

    public void EnableGroup(bool enable)
    {
        trapGroupGO.SetActive(enable);
    }

    public void EnableStar(bool enable)
    {
        checkpointGO.SetActive(enable);
    }

    public void SetSpriteLocalY(float y)
    {
        trapSpriteTransform.SetLocalY(y);
    }

    public void SetGroupRotate(float r)
    {
        trapGroupTransform.SetRotation2D(r, Space.Self);
    }

    public void DoMoveYTrap(float y)
    {
        if (trapSpriteTransform)
        {
            trapSpriteTransform.DOLocalMoveY(y, map.timeToAppear);
        }
    }

    void LoadSprite(MapKind mk)
    {
        // SPIKE_FAKE_NONE keeps the sprite already assigned; other kinds load a name built from
        // the kind's integer value.
        if (mk != MapKind.SPIKE_FAKE_NONE)
        {
            trapSprite.sprite = GameController.Sprites.GetSprite("trap_0" + (int)mk);
        }
    }

    
}
