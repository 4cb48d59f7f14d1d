/*
 * Keeps this object's 2D rotation near the player's angle while follow mode is on, and tweens the
 * camera's local height and this object's rotation when the mode changes. The single instance
 * registered in Awake is reached through the static Follow, Unfollow and Change, so Awake must run
 * first. Follow sets a start angle and rate, LateUpdate advances them each frame until it locks,
 * and Unfollow eases both back to zero.
 */
using DG.Tweening;
using UnityEngine;
using DG;

public class CameraFollower : MonoBehaviour
{
    public static CameraFollower instance;
    public PlayerManager player;
    public Camera mainCamera;

    public bool isFollow;
    public Vector3 currRot;

    private float velRot;
    private static string cameraDoTweenId = "cameraDoTweenId";
    private float elapsed;
    private float playerRotateAtChanged;

    public static void Follow()
    {
        if (instance.isFollow)
            return;
        DOTween.Kill(cameraDoTweenId);
        instance.isFollow = true;
        instance.playerRotateAtChanged = instance.player.currRotation % 360f;
        // The base is the start of the player's current turn. Rotation 500 leaves 140 and a base
        // of 360. Rotation 600 leaves 240, which is over 180, so the base moves to 720 and
        // LateUpdate turns back toward the player.
        instance.currRot.z = Mathf.FloorToInt(instance.player.currRotation / 360) * 360;
        instance.velRot = GameController.Player.currSpeed + 1f;
        if (instance.playerRotateAtChanged > 180f)
        {
            instance.currRot.z += 360f;
            instance.velRot = GameController.Player.currSpeed;
        }
        instance.elapsed = instance.player.moveElapsed;
        float t = 7f;
        instance.mainCamera.transform.DOLocalMoveY(-3f, t).SetId(cameraDoTweenId);

        instance.transform.SetRotation2D(instance.currRot.z);
    }

    public static void Unfollow(float timeAnim = 2f)
    {
        if (!instance.isFollow)
            return;
        DOTween.Kill(cameraDoTweenId);
        instance.isFollow = false;
        instance.mainCamera.transform.DOLocalMoveY(0, timeAnim).SetId(cameraDoTweenId);
        instance.transform.DORotate(Vector3.zero, timeAnim).SetId(cameraDoTweenId);
    }

    public static void Change(int cameraType)
    {
        switch (cameraType)
        {
            case 1:
                Follow();
                break;
            case 2:
                Unfollow();
                break;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void LateUpdate()
    {
        if (!isFollow)
        {
            return;
        }
        // The forward case gains (currSpeed + 1) × 60 degrees per second until it is 25 or more
        // ahead. The backward case loses half of currSpeed × 60 per second until it is 25 or less
        // ahead. Either one then locks.
        float angleDiff = (currRot.z - player.currRotation);
        if ((angleDiff >= 25f && playerRotateAtChanged < 180f) ||
            (angleDiff <= 25f && playerRotateAtChanged > 180f)) //if angle dif is 25f. Force it to follow player
        {
            currRot.z = (player.currRotation + 25f);
            velRot = 0f;
        }

        // A velRot of zero is the locked state: the angle stays pinned to the player plus 25 each
        // frame until Follow runs again.
        if (velRot == 0f)
        {
            currRot.z = player.currRotation + 25f;
            transform.eulerAngles = currRot;
            return;
        }

        if (playerRotateAtChanged < 180)
        {
            //rotate less is faster
            currRot.z += velRot * Time.deltaTime * 60f;
            transform.SetRotation2D(currRot.z % 360f);
        }
        else
        {
            ///not normal. Just fix for playing fast
            currRot.z -= velRot * Time.deltaTime * 60f * 0.5f;
            transform.SetRotation2D(currRot.z % 360f);
        }
    }
}
