/*
 * Drives the visible character sprite of a player that travels around a circle. Reset places the
 * sprite below the parent pivot by the player radius, zeroes its spin and turns the trail on or
 * off. Jump spins the display by a set angle over the jump's duration. Dead either hides the
 * display with a completion effect or shakes it before a death effect. nextRotAtJump carries each
 * spin target into the next jump, and Reset sets it back to zero.
 */
using DG.Tweening;
using UnityEngine;

public class CharacterManager : MonoBehaviour
{
    public float rotateAmountAtJump = 90f;
    public Transform characterDisplayer;
    public float offsetY = 0.1f;
    public float delayAimation = 1.5f;

    [Header("SoundFX")]
    public string jumpSound = "";

    [Header("Trail")]
    public ParticleSystem playerTrail;

    private float nextRotAtJump;

    public void Reset(bool isRun)
    {
        // The offset is PlayerRadius units downward in local space, so the parent's rotation
        // carries the character around the circle.
        transform.SetLocalPosition(GameController.PlayerRadius * Vector3.down);

        characterDisplayer.SetScale(1, GameController.PlayerDirector);
        characterDisplayer.SetRotation2D(0);
        characterDisplayer.SetLocalY(offsetY);

        nextRotAtJump = 0f;

        characterDisplayer.gameObject.SetActive(true);

        if (playerTrail != null)
        {
            playerTrail.gameObject.SetActive(isRun);
        }
    }

    public Vector3 GetPosition()
    {
        // The display's vertical offset is added back, so callers get the point where the sprite
        // sits rather than the pivot.
        return transform.localPosition + offsetY * Vector3.up;
    }

    public void Jump(float jumpTime, float rotateScale = 1)
    {
        if (!string.IsNullOrEmpty(jumpSound))
        {
            SoundController.Play(jumpSound, 0f);
        }

        // The display snaps to the previous target first, so a spin cut short by a new jump is
        // completed. The new target is one more step against the play direction. Example:
        // direction 1, rotateAmountAtJump 90 and rotateScale 2, starting from 0, give -180.
        characterDisplayer.SetRotation2D(nextRotAtJump);
        nextRotAtJump = characterDisplayer.GetRotation2D() - rotateAmountAtJump * rotateScale * GameController.PlayerDirector;

        // For a negative direction the step is added, then 360 on top. Example: from 0 with 90 and
        // a scale of 2 the target is 180 + 360 = 540.
        if (GameController.PlayerDirector < 0)
        {
            nextRotAtJump += 360;
        }

        // Any running spin is killed first, so two rotate tweens never fight over the display.
        characterDisplayer.DOKill();
        // A linear ease keeps the spin in step with the jump time.
        characterDisplayer.DOLocalRotate(Vector3.forward * nextRotAtJump, jumpTime).SetEase(Ease.Linear).SetId(GameController.TweenId);
    }

    public void Run()
    {

    }

    public void Dead(bool isCompleted)
    {
        transform.DOKill();
        characterDisplayer.DOKill();

        if (playerTrail != null)
        {
            playerTrail.gameObject.SetActive(false);
        }

        // The position is captured now, so the delayed death effect lands where the character was
        // hit.
        Vector3 pos = transform.position;

        if (isCompleted)
        {
            GameController.Effects.EmitComplete(pos);
            characterDisplayer.gameObject.SetActive(false);
        }
        else
        {
            // On failure the display shakes for delayAimation seconds, and only then the death
            // effect plays, the display hides, the screen shakes for three quarters of that time
            // and the device vibrates. Example: 1.5 s gives a 1.125 s screen shake.
            characterDisplayer.DOShakePosition(delayAimation, .1f, 10).OnComplete(delegate
            {
                GameController.Effects.EmitDie(pos);
                characterDisplayer.gameObject.SetActive(false);

                GameManager.ShakeScreen(delayAimation * .75f, delayAimation * .25f);

                UIVibrate.Vibrate();
            });
        }
    }

    /// <summary>
    /// Tweens are killed so that none keeps targeting this destroyed object.
    /// </summary>
    void OnDestroy()
    {
        transform.DOKill();
        characterDisplayer.DOKill();
    }
}
