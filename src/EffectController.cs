/*
 * Plays particle, sound and light effects around the player. CreatePool must run first: it finds
 * the follow target and the player's character and points both following particle systems at that
 * target, and the Emit methods then start from the character's position. ShowFakeLight starts the
 * light shape and stores how long it lasts, and HideFakeLight uses that as the delay before fading
 * the shape out and turning it off.
 */
using UnityEngine;
using DG.Tweening;

public class EffectController : MonoBehaviour {

    [SerializeField] Transform target;
    Transform character;
    [SerializeField][Header("Particles")] public ParticleFollowScript scoreParticle;
    public ParticleSystem perfectParticle;
    public ParticleFollowScript checkPointParticle;
    public ParticleSystem dieParticle;
    public ParticleSystem completeParticle;
    public string dieSound = "";
    public string completeSound = "";

	public CircleShapeScript playerFakeLight;
	private float playerFakeLightShowTime;

    public void CreatePool()
	{
		if (target == null && GameManager.ProcessTransform) target = GameManager.ProcessTransform;
        if (character == null) character = GameController.Player.character.transform;
        scoreParticle.SetTarget(target.transform);
		checkPointParticle.SetTarget(target.transform);
        EmitScore(1);
        EmitPerfect(1);
    }

	public void EmitScore(int count)
	{
        scoreParticle.Emit(count, character.GetPosition());
    }

	public void EmitPerfect(int count)
	{
		perfectParticle.Emit(count);
	}

	public void EmitStar(int count)
	{
		checkPointParticle.Emit(count, character.GetPosition());
	}

    /// <summary>
    /// The sound and the burst both wait for the delay, 1.5 seconds unless given. Only x and y come
    /// from the given point, and the particle keeps its own local depth.
    /// </summary>
    public void EmitDie(Vector3 from, float delay = 1.5f)
    {
        DOVirtual.DelayedCall(delay, () =>
        {
            if(!string.IsNullOrEmpty(dieSound))
            {
                SoundController.Play(dieSound);
            }
            dieParticle.transform.localPosition = new Vector3(from.x, from.y, dieParticle.transform.localPosition.z);
        dieParticle.Play();
    });
    }

    public void EmitComplete(Vector3 from)
    {
        if (!string.IsNullOrEmpty(completeSound))
        {
            SoundController.Play(completeSound);
        }
        completeParticle.transform.localPosition = new Vector3(from.x, from.y, dieParticle.transform.localPosition.z);
        completeParticle.Play();
    }

	public void ShowFakeLight(float currRot, int rebornIndex)
	{
		if ( ! playerFakeLight)
		{
			Debug.LogError("playerFakeLight is empty!");
			return;
		}

		playerFakeLight.gameObject.SetActive(true);

		// Reborn indexes 0 and 1 both use the first spawn point, and higher ones use the entry
		// before them.
		float jumpPosition = rebornIndex <= 1 ? GameController.Circles.spawnMapDatas[0].point : GameController.Circles.spawnMapDatas[rebornIndex - 1].point;
		float speed = GameController.Player.currSpeed;
		float radius = GameController.CircleRadius;

		// Example: currRot 100 gives begin 85, and jump distance 30 from point 200 gives end 230.
		// That is a 145 span, and at speed 2 the show time is (145 - 5 - 15) / 120, about 1.04.
		float begin = currRot % 360f  - 15f;
		float end = (GameController.Player.jumpDistance + jumpPosition) % 360f;
		// Adding 360 keeps the span positive when the end has wrapped past 360.
		if (end < begin) end += 360f;

		float offset = 5f;

		playerFakeLightShowTime = (end - begin - offset - 15f) / (speed * 60f );

		playerFakeLight.transform.SetLocalZ(0);
		playerFakeLight.transform.SetRotation2D(begin + offset * .5f);
		playerFakeLight.Init(ShapeKind.MOVE, radius, speed, end - begin - offset);

		playerFakeLight.Play();
	}

	public void HideFakeLight()
	{
		if ( ! playerFakeLight)
		{
			Debug.LogError("playerFakeLight is empty!");
			return;
		}

		// The delay comes from the latest ShowFakeLight call, so HideFakeLight has to follow one.
		playerFakeLight.transform.DOLocalMoveZ(GameController.LightBeginZ, 1f).SetId(GameController.TweenId).SetDelay(playerFakeLightShowTime)
		.OnComplete(() =>
		{
			playerFakeLight.Pause();
			playerFakeLight.gameObject.SetActive(false);
		});
	}

}
