/*
 * Plays short sound effects by name from a static clip cache filled from a Resources folder, gated
 * by a sound toggle. Awake registers the single instance that Play and LoadAllSounds read, so
 * calls before it, or with no toggle set, only log an error. Each clip plays on a temporary
 * GameObject with its own AudioSource, destroyed after the clip ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundController : MonoBehaviour
{
	/// <summary>
	/// Log prefix built from the instance's runtime type, empty while no instance exists.
	/// </summary>
	public static string TAG
	{
		get { return instance != null ? "[" + instance.GetType().Name + "] " : ""; }
	}

	[SerializeField]
	private UIToggle soundToggle;
	[SerializeField]
	private bool loadAllSoundsAtStart = true;

	[SerializeField]
	private string soundPath = "Sounds";
	[SerializeField]
	private string soundIntro = "sfx_intro";
	
	//map of all sounds
	private static Dictionary<string, AudioClip> allSounds = new Dictionary<string, AudioClip>();
	
	private static SoundController instance { get; set; }

	void Awake()
	{
		// Set first, because Play below returns early while instance is null.
		instance = this;
		if (!string.IsNullOrEmpty(soundIntro) && soundToggle && soundToggle.isOn)
		{
			Play(soundIntro);
		}

		if (loadAllSoundsAtStart)
		{
			LoadAllSounds();
		}
	}

	void Start()
	{
		if (soundToggle)
		{
			soundToggle.OnChangedAction(ToggleSound);
		}
		else
		{
			Debug.LogError("[SoundController] soundToggle NULL");
		}
	}

	public void ToggleSound(bool isOn)
	{
		if (isOn)
		{
			Play("sfx_click");
		}
	}

	//will load all Sounds.
	public static void LoadAllSounds(string path = "")
	{
		if (string.IsNullOrEmpty(path) && instance)
		{
			path = instance.soundPath;
		}

		// An empty path with no instance loads from the Resources root.
		AudioClip[] audioClips = Resources.LoadAll<AudioClip>(path);
		if (audioClips != null)
		{
			foreach (AudioClip audioClip in audioClips)
			{
				// Clips are keyed by clip name and the first clip with a name wins; the cache is
				// static, so it outlives the instance.
				if (!allSounds.ContainsKey(audioClip.name))
				{
					allSounds.Add(audioClip.name, audioClip);
				}
			}

			audioClips = null;
		}
		else
		{
			UILog.LogError("[LoadAllSounds] " + path + " is not correct!?");
		}
	}

	public static void Play(string fileName, float delay = 0)
	{
		//validation
		if (instance == null || instance.soundToggle == null)
		{
			UILog.LogError(TAG + " instance NULL or instance.soundToggle NULL");
			return;
		}

		if (!string.IsNullOrEmpty(fileName))
			if (allSounds != null)
				if (instance.soundToggle.isOn)
				{
					// Names missing from the cache are loaded one by one from soundPath and cached
					// under the requested name.
					if (!allSounds.ContainsKey(fileName))
					{
						//support for new Addition
						AudioClip audioClip =
							Resources.Load<AudioClip>(instance.soundPath + "/" + fileName);

						if (audioClip != null)
						{
							if (!allSounds.ContainsKey(fileName))
								allSounds.Add(fileName, audioClip);
						}
					}

					if (allSounds.ContainsKey(fileName))
					{
						//if we have it in the Dict, play it
						PlayClipAt(allSounds[fileName], delay);
					}
					else
					{
						Debug.LogWarning(TAG + "There is no sound file with the name [" + fileName +
										 "] in any of the Resources folders." +
										 "\n Check that the spelling of the fileName (without the extension) is correct" +
										 " or if the file exists in under a Resources folder");
					}
				}
	}


	/// <summary>
	/// setPos and pos are only honoured when passed; Play calls with the defaults.
	/// </summary>
	static void PlayClipAt(AudioClip clip, float delay = 0, bool setPos = false, Vector3 pos = default)
	{
		//create a new tempAudio game object at position
		GameObject tempAudio = new GameObject("TempAudio - " + clip.name);
		if (setPos)
			tempAudio.transform.position = pos;

		//add an audio source
		AudioSource audioSource = tempAudio.AddComponent<AudioSource>();

		//play the clip after the delay
		audioSource.clip = clip;
		audioSource.PlayDelayed(delay);

		//destroy
		GameObject.Destroy(tempAudio, clip.length + delay);
	}
}
