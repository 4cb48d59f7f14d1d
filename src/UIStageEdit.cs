/*
 * Popup editor for one Stage: ShowPrivate copies a clone of the given stage into the input fields,
 * and the buttons copy the fields back into that clone before saving it into GameManager.stages,
 * deleting it or making a MIDI file from its audio. File browsing goes through PickerHelper's
 * static events, with pickType recording which field the next pick result fills. A static instance
 * set in Awake lets Show and CreatMidi be called without a reference, and all progress and errors
 * go to the info text. InitUI subscribes to the static events and OnDestroy removes those
 * subscriptions.
 */
using DG.Tweening;
using GameBase;
using Mp3Helper;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UIStageEdit : UIPopup
{
	public delegate void OnEditDelegate(Stage stage);

	[Space(20f)]
	[Header("GameObject")]
	[SerializeField]
	private InputField title;
	[SerializeField]
	private InputField subTitle;
	[SerializeField]
	private InputField index;
	[SerializeField]
	private InputField id;

	[Space(20f)]
	[SerializeField]
	private PICKTYPE pickType;

	[Space(20f)]
	[SerializeField]
	private InputField mp3Url;
	[SerializeField]
	private Button browseMp3UrlButton;
	[SerializeField]
	private InputField midUrl;
	[SerializeField]
	private Button browseMidUrlButton;

	[Space(20f)]
	[SerializeField]
	private Button deleteButton;
	[SerializeField]
	private Button uploadToCloud;
	[SerializeField]
	private Button saveButton;
	[SerializeField]
	private Button createMidiButton;

	[Space(20f)]
	[SerializeField]
	private Text info;

	[Space(20f)]
	[Header("Midi Creater")]
	[SerializeField]
	private Slider minStrengthMidi;
	[SerializeField]
	private Slider maxStrengthMidi;

	[Space(20f)]
	[Header("Data")]
	[SerializeField]
	private Stage stage;

	/// <summary>
	/// Set on each MP3 pick from FileUtils.Convert; its path, name and id fill the mp3 URL, title
	/// and id fields.
	/// </summary>
	public static FileUtils.File audioFile;

	[SerializeField]
	private UIAnimation anim;

	/// <summary>
	/// Assigned in Awake, so until then Show does nothing and CreatMidi reports null at once; a
	/// later Awake replaces it.
	/// </summary>
	private static UIStageEdit instance;

	/// <summary>
	/// Floors the slider value, so 7.8 gives 7; with no slider assigned it falls back to 5.
	/// </summary>
	private int minStrength
	{
		get
		{
			if (minStrengthMidi)
			{
				return Mathf.FloorToInt(minStrengthMidi.value);
			}
			return 5;
		}
	}

	/// <summary>
	/// Floors the slider value the same way, falling back to 20 with no slider assigned.
	/// </summary>
	private int maxStrength
	{
		get
		{
			if (maxStrengthMidi)
			{
				return Mathf.FloorToInt(maxStrengthMidi.value);
			}
			return 20;
		}
	}

	public event OnEditDelegate EditCompleted;

	public override void Awake()
	{
		base.Awake();
		instance = this;
		InitUI();
	}

	public static void Show(Stage s)
	{
		if (instance)
		{
			instance.ShowPrivate(s);
		}
	}

	/// <summary>
	/// A null stage leaves the fields as they were but still opens the popup; an exception while
	/// filling the fields is logged and the popup is still shown.
	/// </summary>
	private void ShowPrivate(Stage s)
	{
		try
		{
			if (s != null)
			{
				stage = Stage.Clone(s);
				stage.unlock = 1;
				// The coming-soon entry is treated as a new stage: name and id are blanked and the
				// index is set to the last position, so with 10 stages it becomes 9.
				if (stage.id == Stage.ComingSoon.id)
				{
					stage.name = "";
					stage.nameSub = "";
					stage.id = "";
					stage.index = GameManager.stages.Count - 1;
				}
				title.text = stage.name;
				subTitle.text = stage.nameSub;
				index.text = stage.index.ToString();
				id.text = stage.id;
				mp3Url.text = stage.urlAudio;
				midUrl.text = stage.urlMidi;
				SetStatusInfo("Update at " + stage.updateTime);
			}
		}
		catch (System.Exception ex)
		{
			UILog.LogError("[UIStageEdit]: " + ex.Message + "\n" + ex.StackTrace);
		}
		anim.Show();
	}

	/// <summary>
	/// Save and upload run only after ValidateTrack passes, and MIDI creation only after
	/// ValidateToMidi; the optional buttons are null-checked, but both browse buttons must be
	/// assigned.
	/// </summary>
	private void InitUI()
	{
		if (saveButton)
		{
			saveButton.onClick.AddListener(delegate
			{
				if (ValidateTrack)
				{
					Save();
				}
			});
		}
		if (uploadToCloud)
		{
			uploadToCloud.onClick.AddListener(delegate
			{
				if (ValidateTrack)
				{
					UpLoad();
				}
			});
		}
		if (deleteButton)
		{
			deleteButton.onClick.AddListener(delegate
			{
				Delete();
			});
		}
		if (createMidiButton)
		{
			createMidiButton.onClick.AddListener(delegate
			{
				if (ValidateToMidi)
				{
					CreateMidiClick();
				}
			});
		}
		browseMp3UrlButton.onClick.AddListener(delegate
		{
			pickType = PICKTYPE.MP3;
			PickerHelper.PickFile("Select MP3 file", "audio/*", true, "");
		});
		browseMidUrlButton.onClick.AddListener(delegate
		{
			pickType = PICKTYPE.MIDI;
			PickerHelper.PickFile("Select MIDI file", "audio/*", true, "");
		});
		PickerHelper.OnPickCompleted += OnPickerCompleted;
		PickerHelper.OnPickFailed += OnPickerFailed;
		MidiHelper.OnProcessChanged += OnProcessChanged;
	}

	/// <summary>
	/// Unity calls only this OnDestroy, not UIAnimation's, so it also unregisters the popup.
	/// </summary>
	private void OnDestroy()
	{
		UIManager.Unregister(this);
		PickerHelper.OnPickCompleted -= OnPickerCompleted;
		PickerHelper.OnPickFailed -= OnPickerFailed;
		MidiHelper.OnProcessChanged -= OnProcessChanged;
	}

	/// <summary>
	/// Uses the audio URL and id that ValidateToMidi has just copied into the stage, naming the
	/// output after the id, so id "abc" writes "abc.mid"; a failed conversion clears the MIDI
	/// field.
	/// </summary>
	private void CreateMidiClick()
	{
		CreatMidi(delegate (string midiPath)
		{
			if (!string.IsNullOrEmpty(midiPath))
			{
				midUrl.text = midiPath;
			}
			else
			{
				midUrl.text = "";
			}
		}, stage.urlAudio, (stage.id + ".mid"), minStrength, maxStrength);
	}

	/// <summary>
	/// Loads the audio as an AudioClip with WWWHelper, where status 1 with a clip counts as
	/// success, then converts it with MidiHelper into persistentDataPath. onDone gets the file path
	/// on success and null when there is no instance, no path, a failed load or a failed
	/// conversion.
	/// </summary>
	public static void CreatMidi(System.Action<string> onDone, string pathAudioFile, string fileName, float minStrength = 5f, float maxStrength = 20f)
	{
		if (instance != null && !string.IsNullOrEmpty(pathAudioFile))
		{
			instance.SetStatusInfo("Loading file...\n" + pathAudioFile);
			WWWHelper.LoadFile<AudioClip>(delegate (int status, AudioClip audioClip)
			{
				if (status == 1 && audioClip != null)
				{
					instance.SetStatusInfo("Creating midi file...\n" + pathAudioFile);
					string path = Application.persistentDataPath + "/" + fileName;
					MidiHelper.AudioClipToMidiFile(delegate (bool onCreateDone)
					{
						if (onCreateDone)
						{
							onDone?.Invoke(path);
							instance.SetStatusInfo(fileName + " is created!");
						}
						else
						{
							instance.SetStatusInfo("[AudioClipToMidiFile] ERROR #" + status);
							onDone?.Invoke(null);
						}
					}, audioClip, path, minStrength, maxStrength);
				}
				else
				{
					instance.SetStatusInfo("[LoadFile] ERROR #" + status);
					onDone?.Invoke(null);
				}
			}, pathAudioFile, false, 5f);
		}
		else
		{
			onDone?.Invoke(null);
		}
	}

	private void OnPickerFailed(string data)
	{
		SetStatusInfo(data);
	}

	/// <summary>
	/// Empty results are ignored; an MP3 pick fills the URL, title and id, while a MIDI pick fills
	/// only the MIDI URL.
	/// </summary>
	private void OnPickerCompleted(string data)
	{
		if (!string.IsNullOrEmpty(data))
		{
			if (pickType == PICKTYPE.MP3)
			{
				audioFile = FileUtils.Convert(data);
				mp3Url.text = audioFile.filePath;
				title.text = audioFile.fileName;
				id.text = audioFile.id;
			}
			else if (pickType == PICKTYPE.MIDI)
			{
				midUrl.text = data;
			}
			SetStatusInfo(data);
		}
	}

	/// <summary>
	/// The update is queued on UnityMainThreadDispatcher so the info text is changed from Unity's
	/// main thread.
	/// </summary>
	private void OnProcessChanged(float process = 0f)
	{
		UnityMainThreadDispatcher.Instance().Enqueue(delegate
		{
			SetStatusInfo("Creating midi file... " + process + "%");
		});
	}

	private void SetStatusInfo(string data)
	{
		if (info)
		{
			info.text = data;
		}
	}

	/// <summary>
	/// Checks index, mp3, midi, title and id in that order and stops at the first empty one. Each
	/// field that passes is written into the stage at once, so a later failure leaves the earlier
	/// ones already copied. Only index, title and id get focus on failure.
	/// </summary>
	private bool ValidateTrack
	{
		get
		{
			if (string.IsNullOrEmpty(index.text))
			{
				SetStatusInfo("Please fill index...");
				SetFocus(index);
				return false;
			}
			stage.index = int.Parse(index.text);
			if (string.IsNullOrEmpty(mp3Url.text))
			{
				SetStatusInfo("Please fill mp3 source...");
				return false;
			}
			stage.urlAudio = mp3Url.text;
			if (string.IsNullOrEmpty(midUrl.text))
			{
				SetStatusInfo("Please fill midi source...");
				return false;
			}
			stage.urlMidi = midUrl.text;
			if (string.IsNullOrEmpty(title.text))
			{
				SetStatusInfo("Please fill title...");
				SetFocus(title);
				return false;
			}
			stage.name = title.text;
			stage.nameSub = subTitle.text;
			if (string.IsNullOrEmpty(id.text))
			{
				SetStatusInfo("Please fill id...");
				SetFocus(id);
				return false;
			}
			stage.id = id.text;
			return true;
		}
	}

	/// <summary>
	/// Same checks as ValidateTrack for the MP3 URL, title and id only, since making a MIDI file
	/// needs neither an index nor a MIDI URL.
	/// </summary>
	private bool ValidateToMidi
	{
		get
		{
			if (string.IsNullOrEmpty(mp3Url.text))
			{
				SetStatusInfo("Please fill mp3 source...");
				return false;
			}
			stage.urlAudio = mp3Url.text;
			if (string.IsNullOrEmpty(title.text))
			{
				SetStatusInfo("Please fill title...");
				SetFocus(title);
				return false;
			}
			stage.name = title.text;
			stage.nameSub = subTitle.text;
			if (string.IsNullOrEmpty(id.text))
			{
				SetStatusInfo("Please fill id...");
				SetFocus(id);
				return false;
			}
			stage.id = id.text;
			return true;
		}
	}

	private void SetFocus(InputField input)
	{
		input.Select();
		input.ActivateInputField();
	}

	/// <summary>
	/// After the hide animation finishes, a stage whose id already exists in GameManager.stages is
	/// updated in place; otherwise it is added as a new stage.
	/// </summary>
	private void Save()
	{
		SetStatusInfo("Update at " + System.DateTime.Now.ToString("HH:mm dd/MM/yyyy"));
		anim.Hide(delegate
		{
			if (GameManager.stages.FirstOrDefault((Stage x) => x.id == stage.id) != null)
			{
				GameManager.UpdateStage(stage.id, stage.name, stage.nameSub, stage.urlAudio, stage.urlMidi, null);
				UIToast.ShowNotice(stage.name + " is updated...!");
			}
			else
			{
				GameManager.AddStage(stage);
				UIToast.ShowNotice(stage.name + " is added...!");
			}
		});
	}

	/// <summary>
	/// The popup closes only from DeleteStage's completion callback.
	/// </summary>
	private void Delete()
	{
		if (stage != null)
		{
			GameManager.DeleteStage(stage.id, delegate
			{
				Hide();
			});
		}
		else
		{
			UIToast.ShowNotice("Stage null or not found...!");
		}
	}

	private void UpLoad()
	{
		UIToast.ShowNotice("Coming soon...!");
	}
}
