/*
 * Runs the game's top-level flow as a scene singleton. On Start it loads the saved profile,
 * refreshes remote settings, cleans up the stage list, then brings in the stage list, main menu
 * and main screen while hiding the splash. Other code reaches the UI panels, ad helpers, user data
 * and current stage through static properties that read the one instance set in Awake. A stage is
 * played through GoToGame, then DoPrepairDataToPlay (audio, then MIDI notes, then waiting for
 * gameplay to report START), then Play. Pause, Resume, Restart, Reborn, GameOver, Back and Next
 * move GameStatus, whose setter raises OnGameStatusChanged, and pausing or quitting saves the
 * profile and reschedules notifications.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
	public static string moneyGame = "coin";
	/// <summary>
	/// Assigned in Awake. The static accessors below read through it, so they need Awake to have
	/// run first; only the GameStatus getter copes with a null instance, returning IDLE.
	/// </summary>
	private static GameManager instance;
	/// <summary>
	/// When set, DoLoadGameData starts the current stage's audio during startup instead of waiting
	/// for a stage to be opened.
	/// </summary>
	[SerializeField] private bool playMusicLastStageAtStart = false;
	[Header("Defaul Audio")]
	[SerializeField] private string audioFileDefault;
	[Header("Splash")]
	[SerializeField] private UIAnimation splashCanvas;
	[Header("Main")]
	[SerializeField] private UIAnimation uiMain;
	[Header("MainMenu")]
	[SerializeField] private UIAnimation mainMenu;
	[SerializeField] private UILive uiLive;
	[SerializeField] private UIIAP uiIAP;
	[Header("LoadGame")]
	[SerializeField] private UILoadGame uiLoadGame;
	[Header("LoadGame")]
	[SerializeField] private UITutorial uiTutorial;
	[Header("InGame")]
	[SerializeField] private UIInGame uiInGame;
	[SerializeField] private UIMenuInGame uiMenuInGame;
	[SerializeField] private UIProcess uiProcess;
	[SerializeField] private UIScore uiScore;
	[Header("GameOver")]
	[SerializeField] private UIGameOver uiGameOver;
	#region AUTO
	public delegate void OnAutoPlayDelegate(bool auto);
	[Space(20)]
	[Header("Auto Play")]
	[SerializeField] private Toggle autoToggle;
	/// <summary>
	/// Raised with the auto toggle's new value; the toggle's listener is wired in Start.
	/// </summary>
	public static OnAutoPlayDelegate OnAutoChanged;
	#endregion

	#region GAMEPLAY
	/// <summary>
	/// Backing value for the static GameStatus property; serialized so the current state can be
	/// watched in the Inspector.
	/// </summary>
	[SerializeField] private GameStatus gameStatus = GameStatus.LOADING;
	public static GameStatus GameStatus
	{
		get
		{
			if (instance != null)
			{
				return instance.gameStatus;
			}
			return GameStatus.IDLE;
		}
		set
		{
			// Assigning the current value again is ignored, so OnGameStatusChanged fires only on a
			// real transition and a repeated set never re-notifies listeners.
			if (value == instance.gameStatus)
			{
				return;
			}
			instance.gameStatus = value;
			OnGameStatusChanged?.Invoke(instance.gameStatus);
		}
	}

	public delegate void OnGameStatusDelegate(GameStatus status);
	public static OnGameStatusDelegate OnGameStatusChanged;

	/// <summary>
	/// Stage the loaders and menus act on. DoLoadGameData picks it from userData.lastPlayStage, or
	/// the first stage if that id is not found.
	/// </summary>
	public static Stage curStage { get; set; }
	public static Stage unlockStage(int stars)
	{
		Stage unlockStage = null;
		int minStar = gameConfig.unlockWithStars;
		if (curStage.index == 0) minStar = 1;
		if (curStage.unlockTemp < System.DateTime.Now.Ticks && stars >= minStar)
		{
			unlockStage = stages.FirstOrDefault(x => x.index == curStage.index + 1 && x.unlock != 1 && !string.IsNullOrEmpty(x.id));
		}
		return unlockStage;
	}
	#endregion

	#region ADS Intersitital
	[Space(20)]
	[Header("IronSoure")]
	[SerializeField] private AdIronSourceInterstitialHelper interAd;
	[SerializeField] private AdIronSourceVideoRewardHelper rewardAd;
	#endregion

	#region EFFCECT
	[Header("Shake")]
	[SerializeField] private float shakeUITranStrength = 10;
	[SerializeField] private float shakeGOTranStrength = 0.1f;
	[Header("Effect")]
	[SerializeField] private UIBackgroundSprite uiBackgroundSprite;
	[SerializeField] private Transform[] shakeUITrans;
	[SerializeField] private Transform[] shakeGOTrans;
	#endregion
	#region TESTING

	[Header("AB Testing")]
	[SerializeField] private Button buttonAB;
	[SerializeField] private Text buttonABContent;


	#endregion

	/// <summary>
	/// Shared load results. clip is the last loaded track, renamed to its stage id so
	/// DoLoadAudioClip can reuse it. notes is filled by DoLoadMidi.
	/// </summary>
	public static AudioClip clip { get; set; }
	public static List<NoteData> notes { get; set; }
	public static UserData userData { get; set; }
	/// <summary>
	/// gameConfig and stages pass straight through to userData, so they need the profile loaded
	/// first, and any change to them is saved along with it.
	/// </summary>
	public static GameConfig gameConfig
	{
		get
		{
			return userData.gameConfig;
		}
		set
		{
			userData.gameConfig = value;
		}
	}
	public static List<Stage> stages
	{
		get
		{
			return userData.stages;
		}
		set
		{
			userData.stages = value;
		}
	}

	#region UIANIMATION
	/// <summary>
	/// Read-only static views of the serialized panels and helpers, each read through the singleton
	/// instance.
	/// </summary>
	public static UIAnimation SplashCanvas
	{
		get
		{
			return instance.splashCanvas;
		}
	}
	public static UIAnimation Main
	{
		get
		{
			return instance.uiMain;
		}
	}
	public static UIAnimation MainMenu
	{
		get
		{
			return instance.mainMenu;
		}
	}
	public static UILive UILive
	{
		get
		{
			return instance.uiLive;
		}
	}
	public static UIIAP UIIAP
	{
		get
		{
			return instance.uiIAP;
		}
	}
	public static UILoadGame UILoadGame
	{
		get
		{
			return instance.uiLoadGame;
		}
	}
	public static UITutorial UITutorial
	{
		get
		{
			return instance.uiTutorial;
		}
	}
	public static UIInGame UIInGame
	{
		get
		{
			return instance.uiInGame;
		}
	}
	public static UIMenuInGame UIMenuInGame
	{
		get
		{
			return instance.uiMenuInGame;
		}
	}
	public static UIProcess UIProcess
	{
		get
		{
			return instance.uiProcess;
		}
	}
	public static Transform ProcessTransform
	{
		get
		{
			return instance.uiProcess.processTransformHandle;
		}
	}
	public static List<Vector3> CheckPointPos
	{
		get
		{
			return instance.uiProcess.checkPointPos;
		}
	}
	public static UIScore UIScore
	{
		get
		{
			return instance.uiScore;
		}
	}
	public static UIGameOver UIGameOver
	{
		get
		{
			return instance.uiGameOver;
		}
	}
	public static AdIronSourceInterstitialHelper AdInterstitial
	{
		get
		{
			return instance.interAd;
		}
	}
	public static AdIronSourceVideoRewardHelper AdVideoReward
	{
		get
		{
			return instance.rewardAd;
		}
	}
	public static UIBackgroundSprite UIBackgroundSprite
	{
		get
		{
			return instance.uiBackgroundSprite;
		}
	}
	#endregion

	#region TESTING FUNCTIONs


	public void SwitchUserAB()
	{

		if (buttonAB && buttonABContent)
		{
			if (userData.ABTesting == "A")
			{
				userData.ABTesting = "B";
				UILog.Log("B testing mode...!");
			}
			else if (userData.ABTesting == "B")
			{
				userData.ABTesting = "C";
				UILog.Log("C testing mode...!");
			}
			else
			{
				userData.ABTesting = "A";
				UILog.Log("A testing mode...!");
			}
			buttonABContent.text = userData.ABTesting;
			SetABTesting();
		}
	}
	private void SetABTesting()
	{
		if (userData.ABTesting == "A")
		{
			gameConfig.gameSpeedMin = 1.175f;
			gameConfig.gameSpeedMax = 1.5f;
			gameConfig.rebornType = RebornType.Checkpoint;
		}
		else if (userData.ABTesting == "B")
		{
			gameConfig.gameSpeedMin = 1.2f;
			gameConfig.gameSpeedMax = 1.5f;
			gameConfig.rebornType = RebornType.Checkpoint;
		}
		else
		{
			gameConfig.gameSpeedMin = 1.2f;
			gameConfig.gameSpeedMax = 1.5f;
			gameConfig.rebornType = RebornType.Checkpoint;
		}
		UILog.Log("GameSpeed: " + gameConfig.gameSpeedMin + " " + gameConfig.gameSpeedMax);
	}
	#endregion

	#region LOGIC FUNCTIONs
	private void Awake()
	{
		// Set before anything else so the static accessors used from here on resolve.
		instance = this;
		SplashCanvas.gameObject.SetActive(true);
	}
	private void Start()
	{
		if (autoToggle != null)
		{
			// Forwards every toggle change to OnAutoChanged subscribers.
			autoToggle.onValueChanged.AddListener(x =>
			{
				OnAutoChanged?.Invoke(x);
			});
		}
		// Beat events pulse the menu views; audio-time events advance the in-game progress bar.
		RhythmHelper.OnRhythmHandle += OnRhythmHandle;
		RhythmHelper.OnAudioTimeChanged += OnAudioTimeChanged;
		// Statistics are cleared before loading so no earlier run leaks into the first game.
		GameStatistics.Reset();
		LoadGameData();
	}

	private void LateUpdate()
	{
		// On Android the back button arrives as Escape, so both go through GoBack.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			GoBack();
		}
		else if (Input.GetKeyDown(KeyCode.P) || (Input.GetKeyDown(KeyCode.Print)))
		{
			UIManager.TakeScreenShot(true);
		}
	}
	void OnApplicationPause(bool pause)
	{
		// Only the move into pause is handled; returning from pause does nothing here, and the
		// game stays paused until the player resumes.
		if (pause)
		{
			Pause();
			if (IronSource.Agent != null)
			{
				IronSource.Agent.onApplicationPause(pause);
			}
			LogOnPauseOrQuit("OnApplicationPause");
		}
	}

	private void OnApplicationQuit()
	{
		try
		{
			// Wrapped so a failure while logging or saving cannot throw out of the quit callback.
			LogOnPauseOrQuit("OnApplicationQuit");
		}
		catch (System.Exception ex)
		{
			Debug.LogError("[OnApplicationQuit]" + ex.Message + "\n" + ex.StackTrace);
		}
	}
	private void LogOnPauseOrQuit(string onAction)
	{
		try
		{
			// While an ad is on screen, only the ad placement is logged and no save is made. The
			// reward placement name wins when set, otherwise the interstitial's.
			if (IronSourceHelper.IsShowing && AdVideoReward && AdInterstitial)
			{
				if (!string.IsNullOrEmpty(AdVideoReward.placementName))
				{
					AnalyticsHelper.LogOnQuit("showing_ad_" + AdVideoReward.placementName);
				}
				else
				{
					AnalyticsHelper.LogOnQuit("showing_ad_" + AdInterstitial.placementName);
				}
			}
			else
			{
				SaveUserData(false);
				// With the game-over screen visible, quitting is logged by star count: 0 → star_0,
				// 1 → star_1, 2 → star_2. Three or more logs nothing.
				if (UIGameOver.Status == UIAnimStatus.IsShow && curStage != null)
				{
					if (curStage.stars < 1)
					{
						AnalyticsHelper.LogOnQuit("star_0");
					}
					else if (curStage.stars < 2)
					{
						AnalyticsHelper.LogOnQuit("star_1");
					}
					else if (curStage.stars < 3)
					{
						AnalyticsHelper.LogOnQuit("star_2");
					}
				}
				if (userData != null && userData.lives <= 0)
				{
					AnalyticsHelper.LogOnQuit("live_empty");
				}
				FirebaseHelper.SetUserData(userData);
				AppsflyerHelper.LogUser(userData);
				// Cancels and reschedules local notifications so they reflect the state just
				// saved.
				SetNotification(onAction);
			}
		}
		catch (System.Exception ex)
		{
			Debug.LogError("LogOnPauseOrQuit: " + ex.Message);
		}

	}
	public void GoBack()
	{
		// Back presses are dropped while a loading toast is up or any popup or screen is
		// mid-animation. This avoids starting a second transition on top of one already running.
		if (UIToast.toastType == ToastType.Loading && UIToast.Status != UIAnimStatus.IsHide)
		{
			return;
		}
		if (UIManager.listPopup.Any(x => x.Value.Status == UIAnimStatus.IsAnimation))
		{
			return;
		}
		if (UIManager.listScreen.Any(x => x.Value.Status == UIAnimStatus.IsAnimation))
		{
			return;
		}
		// An open popup, then an open gift, take priority over any game-state action and consume
		// the press.
		if (UIManager.CurPopup != null && UIManager.CurPopup.status == UIAnimStatus.IsShow)
		{
			UIManager.CurPopup.Hide();
			return;
		}
		if (UIGift.animStatus == UIAnimStatus.IsShow)
		{
			UIGift.HideGift();
			return;
		}
		// PLAY or RESUME pauses, PAUSE resumes, GAMEOVER goes back to the menu. Other states fall
		// straight through to Quit.
		switch (GameStatus)
		{
			case GameStatus.PLAY:
			case GameStatus.RESUME:
				Pause();
				break;
			case GameStatus.PAUSE:
				Resume();
				break;
			case GameStatus.GAMEOVER:
				Back();
				break;
		}
		// Reached after any status case. Quit only prompts when Main is showing, so in-game
		// presses normally end with the switch above.
		Quit();
	}
	#endregion
	#region GAME ACTION
	public void LoadGameData()
	{
		StartCoroutine(DoLoadGameData());
	}
	private IEnumerator DoLoadGameData()
	{
		// The loading toast takes the next slogan in rotation.
		UIToast.ShowLoading(musicSlogan);

		if (userData == null)
		{
			userData = LoadUserData();
		}
		while (userData == null)
		{
			yield return null;
		}

		// Versions are kept in PlayerPrefs apart from the profile. When both read 0, no earlier
		// run was recorded, so this is a first open and the install version is written once.
		userData.versionCurrent = PlayerPrefs.GetInt("versionCurrent", 0);
		userData.versionInstall = PlayerPrefs.GetInt("versionInstall", 0);
		if (userData.versionCurrent == 0 && userData.versionInstall == 0)
		{
			isFirstOpen = true;
			userData.versionInstall = UIManager.BuildVersion;
			PlayerPrefs.SetInt("versionInstall", UIManager.BuildVersion);
		}
		else
		{
			isFirstOpen = false;
		}
		userData.versionCurrent = UIManager.BuildVersion;
		PlayerPrefs.SetInt("versionCurrent", UIManager.BuildVersion);
		PlayerPrefs.Save();
		// Remote values are fetched before the test group is applied, because SetABTesting reads
		// userData.ABTesting, which DoFirebase may fill.
		yield return DoFirebase();
		if (buttonAB && buttonABContent)
		{
			buttonAB.onClick.RemoveAllListeners();
			buttonAB.onClick.AddListener(() =>
			{
				SwitchUserAB();
			});
			buttonABContent.text = userData.ABTesting;
		}
		SetABTesting();

		LevelManager.Set(gameConfig.gameLevelStages, LevelType.Stage);
		LevelManager.Set(gameConfig.gameLevelDesigns, LevelType.Design);
		LevelManager.Set(gameConfig.gameLevelProcess, LevelType.Process);
		// A fresh profile with no plays and no lives starts with the configured maximum.
		if (userData.totalPlay == 0 && userData.lives == 0)
		{
			userData.lives = gameConfig.liveMax;
		}
		FirebaseHelper.SetUserData(userData);
		AppsflyerHelper.LogUser(userData);
		UILive.StartUpdate();
		// A stored list with fewer than 10 stages is replaced by the bundled list for the user's
		// test group.
		if (stages == null || stages.Count < 10)
		{
			stages = defaultStages;
		}
		// Reordering first removes unusable stages and renumbers indices, so the lookup below and
		// later index arithmetic see a contiguous list.
		ReOrderStage();
		curStage = stages.FirstOrDefault(x => x.id == userData.lastPlayStage);
		if (curStage == null)
		{
			curStage = stages.FirstOrDefault();
		}

		if (playMusicLastStageAtStart)
		{
			LoadAudioClip(null);
		}
		if (AdInterstitial && AdInterstitial.IsInit)
		{
			Debug.Log("Try AdInterstitial Init");
		}
		if (AdVideoReward && AdVideoReward.IsInit)
		{
			Debug.Log("Try AdVideoReward Init");
		}
		// The UI then appears in a fixed chain: stage list filled, main menu shown, splash hidden,
		// main shown, list scrolled to curStage, and only then pending notifications are checked.
		GameStatus = GameStatus.IDLE;
		UIToast.Hide(true);
		StageListView.FillData(true, () =>
		{
			MainMenu.Show();
			SplashCanvas.Hide(() =>
			{
				Main.Show(() =>
				{
					StageListView.ScrollTo(curStage.id, () =>
					{
						CheckNotification();
					});
				});
			});
		});
	}
	private IEnumerator DoFirebase(bool getRemoteConfig = true)
	{
		if (getRemoteConfig)
		{
			RemoteConfig remoteConfig = new RemoteConfig();
			string logMes = "[RemoteConfig DATA]";
			Dictionary<string, object> remoteConfigDefaults = new Dictionary<string, object>();
			remoteConfigDefaults.Add("abTesting", remoteConfig.abTesting);
			remoteConfigDefaults.Add("rebornType", remoteConfig.rebornType);
			remoteConfigDefaults.Add("rebornCountOnlyAds", remoteConfig.rebornCountOnlyAds);
			remoteConfigDefaults.Add("timePlayToShowAds", remoteConfig.timePlayToShowAds);
			remoteConfigDefaults.Add("gameSpeedMin", remoteConfig.gameSpeedMin);
			remoteConfigDefaults.Add("gameSpeedMax", remoteConfig.gameSpeedMax);
			FirebaseHelper.defaultRemoteConfig = remoteConfigDefaults;
			FirebaseStatus status = FirebaseStatus.UnAvailable;
			yield return FirebaseHelper.DoCheckStatus(s => status = s, true, true);
			// In debug mode the 1999 date is kept, so a fetch is always due. A failed TryParse
			// yields DateTime.MinValue, which also forces a fetch.
			var lastCheckConfig = new System.DateTime(1999, 1, 1);
			if (!UILog.isDebugMode)
			{
				System.DateTime.TryParse(gameConfig.lastCheckConfig, out lastCheckConfig);
			}
			bool isTimeToUpdate = lastCheckConfig.AddHours(12) < System.DateTime.Now;
			if (status == FirebaseStatus.Initialized && isTimeToUpdate)
			{
				yield return FirebaseHelper.DoFetchRemoteData(result =>
				{
					if (result == FirebaseStatus.Completed)
					{
						var abTesting = FirebaseHelper.RemoteGetValueString("abTesting");
						// A remote group is used only if the profile has none yet, so a user keeps
						// the group assigned first.
						if (string.IsNullOrEmpty(userData.ABTesting) & !string.IsNullOrEmpty(abTesting))
						{
							userData.ABTesting = abTesting;
						}
						logMes += "\nabTesting: " + abTesting;
						var rebornType = FirebaseHelper.RemoteGetValueInt("rebornType");
						// A returned value of -9999 leaves the matching config field unchanged.
						// The same check guards each field below.
						if (rebornType != -9999)
						{
							gameConfig.rebornType = (RebornType)rebornType;
						}
						logMes += "\nrebornType: " + rebornType;
						var rebornCountOnlyAds = FirebaseHelper.RemoteGetValueInt("rebornCountOnlyAds");
						if (rebornCountOnlyAds != -9999)
						{
							gameConfig.rebornCountOnlyAds = rebornCountOnlyAds;
						}
						logMes += "\nrebornCountOnlyAds: " + rebornCountOnlyAds;
						var timePlayToShowAds = FirebaseHelper.RemoteGetValueInt("timePlayToShowAds");
						if (timePlayToShowAds != -9999)
						{
							gameConfig.timePlayToShowAds = timePlayToShowAds;
						}
						logMes += "\ntimePlayToShowAds: " + timePlayToShowAds;
						var gameSpeedMin = FirebaseHelper.RemoteGetValueFloat("gameSpeedMin");
						if (gameSpeedMin != -9999f)
						{
							gameConfig.gameSpeedMin = gameSpeedMin;
						}
						logMes += "\ngameSpeedMin: " + gameSpeedMin;
						var gameSpeedMax = FirebaseHelper.RemoteGetValueFloat("gameSpeedMax");
						if (gameSpeedMax != -9999f)
						{
							gameConfig.gameSpeedMax = gameSpeedMax;
						}
						logMes += "\ngameSpeedMax: " + gameSpeedMax;
						// The check time is stamped only on success, so a failed fetch is retried
						// on the next start.
						gameConfig.lastCheckConfig = System.DateTime.Now.ToString();
						logMes += "\nCOMPLETED----------------------------------------";
					}
					else
					{
						logMes += "\nFAILED-------------------------------------------";
					}
					UILog.Log(logMes);
				}, 12, 9);
			}
		}
	}

	/// <summary>
	/// Pulses the selected stage card and the loading view on each beat.
	/// </summary>
	private void OnRhythmHandle(float data)
	{
		if (StageListView.curStageView)
		{
			StageListView.curStageView.OnBeatScale(1.1f, 0.25f);
		}
		UILoadGame.ScaleOnBeat(1.05f);
	}
	private void OnAudioTimeChanged(float time)
	{
		// The progress bar follows the audio only while actually playing, so paused or loading
		// time does not move it.
		if (GameStatus == GameStatus.PLAY || GameStatus == GameStatus.RESUME)
		{
			UIProcess.SetProcess(time);
		}
	}
	public static void GoToGame(System.Action<bool> actionOnDone = null)
	{
		UIManager.UpdateUIScreenRect();
		Main.Hide(() =>
		{
			UIScore.Init();
			UILoadGame.Init();
			UITutorial.Show();
			instance.StartCoroutine(instance.DoPrepairDataToPlay(onDone =>
			{
				if (onDone)
				{
					UIInGame.Init(curStage.name, () => { }, () =>
					{
						UIInGame.OnReady();
						UILoadGame.Init(false);
						UIToast.Hide(true);
						if (actionOnDone != null)
						{
							actionOnDone(onDone);
						}
					});
				}
				else
				{
					UITutorial.Hide();
					ShowMain(null);
				}
			}));
		});
	}
	private IEnumerator DoPrepairDataToPlay(System.Action<bool> actionOnDone = null)
	{
		GameStatus = GameStatus.LOADING;
		UIToast.ShowLoading("");
		float maxFillAmount = 1;

		while (UILoadGame.currentProcess < maxFillAmount * 0.05f)
		{
			UILoadGame.Process(-1, 1, "Processing data...");
			yield return null;
		}
		float loadAudioStatus = 0;
		// Called with downloadToPlay true, so an uncached online track is downloaded instead of
		// being swapped for the fallback music; autoPlay false keeps it silent until play.
		yield return DoLoadAudioClip(s => loadAudioStatus = s, false, true);
		// A status of 0 means the callback has not run yet, so the wait also covers slow
		// downloads.
		while (loadAudioStatus == 0 || UILoadGame.currentProcess < maxFillAmount * 0.7f)
		{
			UILoadGame.Process(-1, 1, "Processing data...");
			yield return null;
		}
		// 401 and 402 get the no-internet and timeout messages. Any other non-1 status shows the
		// generic message with the code cast to WWWHelper.Status.
		if (loadAudioStatus != 1)
		{
			string mes = "";
			if (loadAudioStatus == 401)
			{
				mes = LocalizedManager.Key("base_PleaseConnectInternetToDownloadNecessaryFiles");
			}
			else if (loadAudioStatus == 402)
			{
				mes = LocalizedManager.Key("base_DownloadTimeOut");
			}
			else if (loadAudioStatus < 0 || loadAudioStatus > 402)
			{
				mes = LocalizedManager.Key("base_SomethingWrongs") + " #" + (WWWHelper.Status)(int)loadAudioStatus;
			}
			else
			{
				mes = LocalizedManager.Key("base_SomethingWrongs") + " #" + (WWWHelper.Status)(int)loadAudioStatus;
			}
			// The bar rolls back and shows the message before the caller is told false, so
			// GoToGame returns to Main only after the rollback.
			yield return UILoadGame.DoRollBack(true, mes, () =>
			{
				actionOnDone(false);
				UIToast.ShowError(mes);
			});
			yield break;
		}
		float loadMidiStatus = 0;
		// DoLoadMidi reports -1 on any failure, which falls to the generic message below.
		yield return DoLoadMidi(s => loadMidiStatus = s);
		while (loadMidiStatus == 0 || UILoadGame.currentProcess < maxFillAmount * 0.75f)
		{
			UILoadGame.Process(-1, 1, "Processing data...");
			yield return null;
		}
		if (loadMidiStatus != 1)
		{
			string mes = "";
			if (loadMidiStatus == 401)
			{
				mes = LocalizedManager.Key("base_PleaseConnectInternetToDownloadNecessaryFiles");
			}
			else if (loadMidiStatus == 402)
			{
				mes = LocalizedManager.Key("base_DownloadTimeOut");
			}
			else if (loadMidiStatus < 0 || loadMidiStatus > 402)
			{
				mes = LocalizedManager.Key("base_SomethingWrongs") + " #" + (WWWHelper.Status)(int)loadMidiStatus;
			}
			else
			{
				mes = LocalizedManager.Key("base_SomethingWrongs") + " #" + (WWWHelper.Status)(int)loadMidiStatus;
			}
			yield return UILoadGame.DoRollBack(true, mes, () =>
			{
				actionOnDone(false);
				UIToast.ShowError(mes);
			});
			yield break;
		}
		// Init Data for game
		GameStatus = GameStatus.INIT;
		int timeOutInitGame = 0;
		while (GameStatus != GameStatus.START)
		{
			if (timeOutInitGame < 3)
			{
				yield return new WaitForSeconds(1);
				timeOutInitGame++;
			}
			else
			{
				yield return UILoadGame.DoRollBack(true, "INIT GAME... TIME OUT!", () =>
				{
					actionOnDone(false);
					UIToast.ShowError("Init game play... TIME OUT!");
				});
				yield break;
			}
		}
		while (UILoadGame.currentProcess < maxFillAmount)
		{
			UILoadGame.Process(-1, 1, "Processing data...");
			yield return null;
		}
		// Menu music is stopped before success is reported, so gameplay starts without the preview
		// track.
		MusicController.Stop(() =>
		{
			actionOnDone(true);
		});
	}

	public static void Play()
	{
		UIInGame.OnPlay();
		if (GameStatus == GameStatus.RESTART || GameStatus == GameStatus.REBORNCHECKPOINT || GameStatus == GameStatus.REBORNCONTINUE)
		{
			if (GameStatus == GameStatus.RESTART)
			{
				if (UILive.IsCanPlay)
				{
					UILive.AddLife(-1);
					UITutorial.Hide();
					FirebaseHelper.LogAmaSong(EvvezoEvent.song_start, "");
				}
				else
				{
					UIToast.ShowError(LocalizedManager.Key("base_NotEnoughtLiveToPlay"));
					UIIAP.Show(IAPType.All);
					return;
				}
			}

			GameStatus = GameStatus.PLAY;
		}
		else
		{
			UITutorial.Hide();
			UILive.AddLife(-1);
			HideMainMenu(true, () =>
			{
				// totalPlay counts only first plays, not restarts or reborns.
				curStage.totalPlay++;
				GameStatus = GameStatus.PLAY;
				AnalyticsHelper.LogInGame(InGameEvent.Start);
				FirebaseHelper.LogAmaSong(EvvezoEvent.song_start, "");
			});
		}
	}
	public static void Pause()
	{
		// Only a running game can pause; calls in any other state do nothing.
		if (GameStatus == GameStatus.PLAY || GameStatus == GameStatus.RESUME)
		{
			GameStatus = GameStatus.PAUSE;
			UIInGame.OnPause();
		}
	}
	public static void Resume()
	{
		if (GameStatus == GameStatus.PAUSE)
		{
			UIInGame.OnResume();
			GameStatus = GameStatus.RESUME;
		}
	}
	public static void Restart()
	{
		if (UILive.IsCanPlay)
		{
			GameStatistics.Reset();
			UIProcess.SetProcess(0, 0.01f);
			GameStatus = GameStatus.RESTART;
			if (curStage.index == 0 && curStage.stars == 0)
			{
				UITutorial.Show();
			}
			UIInGame.OnReady();
			HideMainMenu(true, () =>
			{

			});
		}
		else
		{
			UIIAP.Show(IAPType.All);
		}
	}
	public static void Reborn(GameStatus status)
	{
		GameStatus = status;
		GameStatistics.GetCheckPoint(RebornType.Checkpoint);
		UIInGame.OnReady();
		HideMainMenu(true);
	}

	public static void Back()
	{
		if (UIGameOver.IsRerbornCancel)
		{
			Debug.LogWarning("GameOver cancel reborn...!");
			return;
		}
		if (GameStatus == GameStatus.PREGAMEOVER)
		{
			Debug.LogWarning("GameOver waiting animtion done...!");
			return;
		}
		if (GameStatus == GameStatus.PAUSE)
		{
			// From pause, leaving needs confirmation. Continue sets RESUME and calls OnPlay
			// directly instead of going through Resume().
			UIMesBox.Show("Woo...woo...!"
				, "Do you want to quit!? You will lost a live!", ""
								 , "Ok", () =>
								 {
									 UIInGame.Hide();
									 ShowMainMenu(true);
									 ShowMain(() =>
									 {
										 LoadAudioClip(null);
									 });
								 }, "Continue", () =>
								 {
									 GameStatus = GameStatus.RESUME;
									 UIInGame.OnPlay();
								 });
			return;
		}
		if (GameStatus == GameStatus.GAMEOVER)
		{
			// With the game-over screen up, it is hidden first and the return to the menu runs in
			// its callback.
			if (UIGameOver.Status == UIAnimStatus.IsShow)
			{
				UIGameOver.Hide(() =>
				{
					UIInGame.Hide();
					ShowMainMenu(true);
					ShowMain(() =>
					{
						LoadAudioClip(null);
					});
				}, true);
				return;
			}
		}
		// All other states go straight back to the menu and restart the menu music.
		UIInGame.Hide();
		ShowMainMenu(true);
		ShowMain(() =>
		{
			LoadAudioClip(null);
		});
	}
	public static void Next()
	{
		UIInGame.Hide();
		ShowMainMenu(true);
		ShowMain(() =>
		{
			if (curStage.index + 1 < StageListView.listView.Count)
			{
				StageView nextStage = StageListView.listView[curStage.index + 1];
				if (nextStage != null)
				{
					StageListView.ScrollTo(curStage.index + 1, () =>
					{
						nextStage.FillData();
					});
				}
				else
				{
					StageListView.ScrollTo(curStage.index + 1);
				}

			}
		});
	}
	private static void ShowMain(System.Action actionOnDone)
	{
		GameStatus = GameStatus.IDLE;
		StageListView.FillData();
		Main.Show();
		if (actionOnDone != null)
		{
			actionOnDone();
		}
	}

	public static void GameOver(float timePlay, int indexAction, int totalAction, string obstacle = "")
	{
		UIToast.ShowLoading("");
		GameStatistics.Set(timePlay, indexAction, totalAction, obstacle);
		if (GameStatistics.Stars < 3)
		{
			UIManager.TakeScreenShot(false);
		}

		DOVirtual.DelayedCall(2, () =>
		{
			GameStatus = GameStatus.GAMEOVER;
			UIGameOver.Show();
		});
	}

	public static void SetScore(int score, bool isPerfect)
	{
		GameStatistics.SetScore(score, isPerfect);
	}
	public static void SetCheckpoint(int point)
	{
		GameStatistics.SetCheckPoint(point);
	}
	public static void SetProcess(float endTime, params float[] checkPoints)
	{
		GameStatistics.Init(endTime, checkPoints);
	}
	public static void ShakeScreen(float timeAnimation, float timeDelay)
	{
		for (int i = 0; i < instance.shakeUITrans.Length; i++)
		{
			UIAnimation.DoShakeScreen(instance.shakeUITrans[i], timeAnimation, instance.shakeUITranStrength, timeDelay + (timeDelay * i));
		}
		for (int i = 0; i < instance.shakeGOTrans.Length; i++)
		{
			UIAnimation.DoShakeScreen(instance.shakeGOTrans[i], timeAnimation, instance.shakeGOTranStrength, timeDelay + (timeDelay * i));
		}
	}

	public static void ShowMainMenu(bool inGame, TweenCallback onDone = null)
	{
		if (inGame)
		{
			UIMenuInGame.Hide();
		}
		MainMenu.Show(null, onDone);
	}
	public static void HideMainMenu(bool inGame, TweenCallback onDone = null)
	{
		if (inGame)
		{
			UIMenuInGame.Show();
		}
		MainMenu.Hide(onDone);
	}
	#endregion

	#region LoadData

	public static void LoadAudioClip(System.Action<float> status, bool autoPlay = true, bool download = false)
	{
		instance.StartCoroutine(instance.DoLoadAudioClip(status, autoPlay, download));
	}

	private IEnumerator DoLoadAudioClip(System.Action<float> status, bool autoPlay = false,bool downloadToPlay=false)
	{
		if(curStage!=null)
		{
			// Cache hit: the loaded clip already carries this stage's id, so it is only replayed.
			if (clip != null && curStage.id.Equals(clip.name))
			{
				MusicController.Play();
				if (status != null)
				{
					status(1);
				}
			}
			else if(string.IsNullOrEmpty(curStage.urlAudio))
			{
				// With no id the fallback track is loaded and status is never reported.
				if(string.IsNullOrEmpty(curStage.id))
				{
					yield return WWWHelper.DoLoadResourceSync<AudioClip>((s, e) =>
					{
						if (s == 1)
						{
							if (e != null)
							{
								clip = e;
								clip.name = audioFileDefault;
								MusicController.Init(null, clip, true, true);
							}
						}
					}, "tracks/" + audioFileDefault);
				}
				else
				{
					yield return WWWHelper.DoLoadResourceSync<AudioClip>((s, e) =>
					{
						if (s == 1 && e != null)
						{
							clip = e;
							clip.name = curStage.id;
							MusicController.Init(() =>
							{
								if (status != null)
								{
									status(s);
								}
							}, clip, autoPlay, autoPlay);
						}
						else
						{
							if (status != null)
							{
								status(s);
							}
						}
					}, "tracks/" + curStage.id);
				}
				
			}
			else if (curStage.urlAudio.Contains("http"))
			{
				string fileName = curStage.id + ".mp3";
				// For menu preview without a cached file, the fallback track plays and 404 is
				// reported, so nothing is downloaded just to browse.
				if(!downloadToPlay && !WWWHelper.IsExit(fileName))
				{
					yield return WWWHelper.DoLoadResourceSync<AudioClip>((s, e) =>
					{
						if (s == 1)
						{
							if (e != null)
							{
								clip = e;
								clip.name = audioFileDefault;
								MusicController.Init(null, clip, true, true);
							}
						}
					}, "tracks/" + audioFileDefault);
					if (status != null)
					{
						status(404);
					}
				}
				else if(!WWWHelper.IsExit(fileName) && !WWWHelper.IsConnected)
				{
					if (status != null)
					{
						status(401);
					}
				}
				else
				{
					// The first download of a track gets a toast and a bar label; a cached file
					// loads without them.
					if(!WWWHelper.IsExit(fileName))
					{
						UIToast.ShowLoading(LocalizedManager.Key("base_DownloadFirstTime"), 10);
						UILoadGame.Process(-1, 0.74f, LocalizedManager.Key("base_DownloadFirstTime"));
					}
					// Progress updates are subscribed only for this request and removed in its
					// callback.
					WWWHelper.OnProcessChanged += WWWHelper_OnProgressStatus;
					yield return WWWHelper.DoGetContent<AudioClip>((s, e) =>
					{
						WWWHelper.OnProcessChanged -= WWWHelper_OnProgressStatus;
						if (s == 1 && e != null)
						{
							clip = e;
							clip.name = curStage.id;
							MusicController.Init(() =>
							{
								if (status != null)
								{
									status(s);
								}
							}, clip, autoPlay, autoPlay);
						}
						else
						{
							if (status != null)
							{
								status(s);
							}
						}
					}, curStage.urlAudio, fileName, true);
				}
			} 
			else
			{
				string url = curStage.urlAudio;
				// Any other urlAudio is loaded as a file path. Failures are shown as a toast here
				// as well as reported.
				yield return WWWHelper.DoLoadFile<AudioClip>((s, e) =>
				{
					if (s == 1 && e != null)
					{
						clip = e;
						clip.name = curStage.id;
						MusicController.Init(() =>
						{
							if (status != null)
							{
								status(s);
							}
						}, clip, autoPlay, autoPlay);
					}
					else
					{
						if (s == 402)
						{
							UIToast.ShowError(LocalizedManager.Key("base_DownloadTimeOut"));
						}
						else if (s == 401)
						{
							UIToast.ShowError(LocalizedManager.Key("base_PleaseCheckYourInternetConnection"));
						}
						else if (s < 0 || s > 402)
						{
							UIToast.ShowError("Sometime wrong...! #" + s.ToString("#000"));
						}
						else
						{
							UIToast.ShowError("Sometime wrong...! #" + s.ToString("#000"));
						}
						if (status != null)
						{
							status(s);
						}
					}
				}, url);
			}
		}
	}
	private IEnumerator DoLoadMidi(System.Action<float> status)
	{
		if(string.IsNullOrEmpty(curStage.urlMidi))
		{
			yield return MidiHelper.DoLoadMidiResource((s, e) =>
			{
				if (s == 1 && e != null && e.Any())
				{
					notes = e;
					status?.Invoke(s);
				}
				else
				{
					status?.Invoke(-1);
				}
			}, curStage.id + ".mid", curStage.midiType);
		}
		else if (curStage.urlMidi.Contains("http"))
		{
			yield return MidiHelper.DoLoadMidiOnline((s, e) =>
			{
				if (s == 1 && e != null && e.Any())
				{
					notes = e;
					status?.Invoke(s);
				}
				else
				{
					status?.Invoke(-1);
				}
			}, curStage.urlMidi, curStage.id + ".mid", curStage.midiType);
		}
		else
		{
			string url = curStage.urlMidi;
			yield return MidiHelper.DoLoadMidiOffline((s, e) =>
		   {
			   if (s == 1 && e != null && e.Any())
			   {
				   notes = e;
				   status?.Invoke(s);
			   }
			   else
			   {
				   status?.Invoke(-1);
			   }
		   }, url, curStage.midiType);
		}

	}
	/// <summary>
	/// While downloading, progress below 1 is drawn with the same 0.74 limit used when the download
	/// starts. Timeout and no-internet show an error toast.
	/// </summary>
	private void WWWHelper_OnProgressStatus(WWWHelper.Status status, float percent)
	{
		var mes = LocalizedManager.Key("base_DownloadFirstTime");
		if (status == WWWHelper.Status.Downloading)
		{
			if (percent < 1)
			{
				UILoadGame.Process(percent, 0.74f, mes);
			}
		}
		else if (status == WWWHelper.Status.TimeOut || status == WWWHelper.Status.NoInternet)
		{
			if (status == WWWHelper.Status.TimeOut)
			{
				mes = LocalizedManager.Key("base_DownloadTimeOut");
			}
			else if (status == WWWHelper.Status.NoInternet)
			{
				mes = LocalizedManager.Key("base_DownloadNoInternet");
			}
			else if ((int)status < 0 || (int)status > 403)
			{
				mes = LocalizedManager.Key("base_SomethingWrongs") + "\n ERROR #" + status;
			}
			UIToast.ShowError(mes);
		}
	}
	#endregion

	#region MAINNU

	// stages
	public static void CheckStageUnlock(Stage stage)
	{
		// The second stage needs only 1 star on the previous stage; all others need
		// unlockWithStars.
		int minStar = gameConfig.unlockWithStars;
		if (stage.index == 1) minStar = 1;
		// A Default stage is locked by its predecessor. The prompt points at the first stage still
		// under the star requirement when the predecessor is an ad-unlock stage whose unlockTemp
		// has passed and has enough stars; otherwise it points at the predecessor.
		if (stage.unlockType == UnlockType.Default)
		{
			Stage prevStage = stages.FirstOrDefault(x => x.index == stage.index - 1);
			if (prevStage != null && !string.IsNullOrEmpty(prevStage.id))
			{
				if (prevStage.unlockType == UnlockType.VideoAd && prevStage.unlockTemp < System.DateTime.Now.Ticks)
				{
					if (prevStage.stars >= minStar)
					{
						Stage lastNotPass = stages.FirstOrDefault(x => x.stars < gameConfig.unlockWithStars);
						UIMesBox.Unlock(lastNotPass.name, true, minStar, () =>
						{
							StageListView.ScrollTo(lastNotPass.index);
						});
					}
					else
					{
						UIMesBox.Unlock(prevStage.name, true, minStar, () =>
						{
							StageListView.ScrollTo(prevStage.index);
						});
					}
				}
				else
				{
					UIMesBox.Unlock(prevStage.name, true, minStar, () =>
					{
						StageListView.ScrollTo(prevStage.index);
					});
				}
				return;
			}
		}
		else if (stage.unlockType == UnlockType.VideoAd)
		{
			// An ad-unlock stage prompts for the stage itself with false, instead of pointing
			// elsewhere.
			UIMesBox.Unlock(stage.name, false, gameConfig.unlockWithStars);
		}
	}
	public static void ReOrderStage()
	{
		if (stages != null)
		{
			var stagesHaveNoId = stages.Where(x => string.IsNullOrEmpty(x.id)).ToList();
			if (stagesHaveNoId != null)
			{
				foreach (var item in stagesHaveNoId)
				{
					stages.Remove(item);
				}
			}
			var haveIdButNoMusicOrMidi = stages.Where(x => !string.IsNullOrEmpty(x.id) && (string.IsNullOrEmpty(x.urlAudio) || string.IsNullOrEmpty(x.urlMidi))).ToList();
			if (haveIdButNoMusicOrMidi != null)
			{
				foreach (var item in haveIdButNoMusicOrMidi)
				{
					var midiAsset = Resources.Load<TextAsset>("tracks/" + item.id + ".mid");
					if (midiAsset == null || midiAsset.bytes == null || midiAsset.bytes.Length == 0)
					{
						var stageToRemove = stages.FirstOrDefault(x => x.id == item.id);
						if (stageToRemove != null)
							stages.Remove(stageToRemove);
						Debug.LogError(item.id + " REMOVED");
					}
				}
			}
			int count = 0;
			// Equal indices keep the most recently updated stage first, so a stage inserted at an
			// existing index moves ahead of the older one.
			stages = stages.OrderBy(x => x.index).ThenByDescending(x => System.DateTime.Parse(x.updateTime)).ToList();
			foreach (var item in stages)
			{
				// midiType is reset on every stage at each reorder.
				item.midiType = -1;
				if (!string.IsNullOrEmpty(item.id))
				{
					item.index = count;
					count++;
					// Every fifth stage unlocks by video ad: indices 4, 9, 14… since (4 + 1) % 5
					// == 0. The rest are Default.
					if ((item.index + 1) % 5 == 0 && item.index > 0)
					{
						item.unlockType = UnlockType.VideoAd;
					}
					else
					{
						item.unlockType = UnlockType.Default;
					}
				}
			}
			// A ComingSoon entry is appended unless a stage without an id and with index above 0
			// is already present.
			if (!stages.Any(x => string.IsNullOrEmpty(x.id) && x.index > 0))
			{
				stages.Add(Stage.ComingSoon);
			}
		}
	}
	public static void AddStage(Stage stage)
	{
		stages.Insert(stage.index, stage);
		ReOrderStage();
		StageListView.ResetView();
		StageListView.FillData(true);
	}
	public static void UpdateCurrentStage()
	{
		if (curStage.stars < GameStatistics.Stars)
		{
			curStage.stars = GameStatistics.Stars;
		}
		if (curStage.process < GameStatistics.Process)
		{
			curStage.process = GameStatistics.Process;
		}
		if (curStage.accurate < GameStatistics.Accurate)
		{
			curStage.accurate = GameStatistics.Accurate;
		}
		if (curStage.score < GameStatistics.Score)
		{
			curStage.score = GameStatistics.Score;
		}
		StageListView.curStageView.FillData();
	}
	public static void UpdateStage(string id, string name, string nameSub, string urlAudio, string urlMidi, string updateTime = null)
	{
		Stage stage = GetStage(id);
		if (stage != null)
		{
			stage.name = name;
			stage.nameSub = nameSub;
			stage.urlAudio = urlAudio;
			stage.urlMidi = urlMidi;
			if (string.IsNullOrEmpty(updateTime))
			{
				stage.updateTime = System.DateTime.Now.ToString();
			}
			else
			{
				stage.updateTime = updateTime;
			}
			StageListView.UpdateStageView(id);
		}
	}
	public static Stage GetStage(string id)
	{
		return stages.FirstOrDefault(x => x.id == id);
	}
	public static void DeleteStage(string id, System.Action onDone)
	{
		Stage check = stages.FirstOrDefault(x => x.id == id);
		if (check != null)
		{
			UIMesBox.Show("Delete", "Do you want delete " + check.name + " ???", null, "Confirm", () =>
			  {
				  // Online tracks live in persistentDataPath as id.mp3 and id.mid; otherwise the
				  // URLs are treated as local file paths.
				  if (check.urlAudio.Contains("http"))
				  {
					  if (File.Exists(Application.persistentDataPath + "/" + check.id + ".mp3"))
					  {
						  File.Delete(Application.persistentDataPath + "/" + check.id + ".mp3");
					  }
					  if (File.Exists(Application.persistentDataPath + "/" + check.id + ".mid"))
					  {
						  File.Delete(Application.persistentDataPath + "/" + check.id + ".mid");
					  }
				  }
				  else
				  {
					  if (File.Exists(check.urlAudio))
					  {
						  File.Delete(check.urlAudio);
					  }
					  if (File.Exists(check.urlMidi))
					  {
						  File.Delete(check.urlMidi);
					  }
				  }
				  StageListView.Remove(check);
				  ReOrderStage();
				  StageListView.FillData();
				  UIToast.ShowNotice(check.name + " is deleled...!");
				  onDone();
			  }, "Cancel");
		}
		else
		{
			UIToast.ShowNotice("Stage null or not found...!");
		}
	}
	public void UnlockStages(Toggle toggle)
	{
		foreach (var item in stages)
		{
			item.unlock = toggle.isOn ? 1 : 0;
		}
		StageListView.FillData();
	}
	#endregion
	#region SAVE AND LOAD DATA
	static int indexSlogan = 0;
	/// <summary>
	/// Rotated by musicSlogan: each read returns the next entry and wraps after the seventh back to
	/// the first.
	/// </summary>
	static string[] musicSlogans = {
		"With music we are the one !",
		"Let's the music !",
		"Got music !?",
		"Drift into the music !",
		"Music makes you stronger !",
		"Keep a song in your heart !",
		"Touching heaven on frequency !"
	};
	public static string musicSlogan
	{
		get
		{
			var slogan = musicSlogans[indexSlogan];
			indexSlogan++;
			if (indexSlogan >= musicSlogans.Length)
			{
				indexSlogan = 0;
			}
			return slogan;
		}
	}
	private UserData LoadUserData()
	{
		UserData data = new UserData();
		try
		{
			data = StorageHelper.LoadData<UserData>("userData");
			if (data == null)
			{
				data = new UserData();
				GameStatistics.LastTimeOpen = System.DateTime.Now;
			}
			else
			{
				data.session++;
				GameStatistics.LastTimeOpen = System.DateTime.Parse(data.updateTime);
			}
		}
		catch (System.Exception ex)
		{
			if (data == null)
			{
				data = new UserData();
				GameStatistics.LastTimeOpen = System.DateTime.Now;
			}
			Debug.LogError("LoadUserData: " + ex.Message);
		}
		return data;
	}
	public List<Stage> defaultStages
	{
		get
		{
			try
			{
				var tracksAsset = Resources.Load<TextAsset>("tracks_" + userData.ABTesting);
				if (tracksAsset != null && !string.IsNullOrEmpty(tracksAsset.ToString()))
				{
					try
					{
						TracksData result = JsonUtility.FromJson<TracksData>(tracksAsset.ToString());
						if (result != null)
						{
							UILog.Log("defaultTracks from Json " + userData.ABTesting);
							return result.tracks;
						}
					}
					catch (System.Exception exj)
					{
						UIMesBox.Show("Exception", exj.Message + "\n" + exj.StackTrace);
					}
				}
			}
			catch (System.Exception ex)
			{

				UILog.LogError("defaultTracks " + ex.Message);
			}

			return null;
		}
	}
	public static void SaveUserData(bool saveToCloud)
	{
		if (userData != null)
		{
			userData.updateTime = System.DateTime.Now.ToString();
			StorageHelper.SaveData("userData", userData);
		}
	}
	public static void DeleteUserData()
	{
		PlayerPrefs.DeleteAll();
		StorageHelper.DeleteData("userData");
	}
	public void ResetData()
	{
		UIMesBox.Show("Reset all data!?", "Are you sure to reset all your process?", null, "Confirm", () =>
		{
			SplashCanvas.Show(null, () =>
			{
				UIManager.ResetAllUIAnimaion(() =>
				{
					StageListView.ResetView();
					DeleteUserData();
					userData = null;
					LoadGameData();
				});
			});
		}, "Cancel");
	}
	private void Quit()
	{
		if (Main.Status == UIAnimStatus.IsShow)
		{
			AnalyticsHelper.LogAction("Quit");
			UIMesBox.Show("Quit...!?", "Do you realy want to quit?", null, "Cancel", () =>
			{
				AnalyticsHelper.LogAction("QuitCancel");
			}, "Quit", () =>
			 {
				 AnalyticsHelper.LogAction("QuitConfirm");

				 FirebaseHelper.SetUserData(userData);
				 AppsflyerHelper.LogUser(userData);
				 SetNotification("OnApplicationQuitConfirm");
				 Application.Quit();
			 });
		}
	}

	public void ShowAdToGetLives()
	{
		if (AdVideoReward)
		{
			AdVideoReward.Show((success) =>
			{
				if (success)
				{
					UIGameOver.totalTimePlay = 0;
					UIIAP.Hide(() =>
					{
						UILive.AddLife(gameConfig.liveEachAds);
					});
					UIGameOver.RebornByLive();
				}
			}, "Lives");
		}
	}
	public void ShowAdToUnlockStage()
	{
		if (AdVideoReward && curStage.unlock == 0)
		{
			AdVideoReward.Show((success) =>
			{
				if (success)
				{
					UIMesBox.Hide(() =>
					{
						if (curStage != null)
						{
							curStage.unlock = 1;
							StageListView.FillData();
						}
					});
				}
			}, "Stage");
		}
	}
	public void ShowInterstitital()
	{
		if (AdInterstitial)
		{
			AdInterstitial.Show((success) =>
			 {
			 });
		}
	}
	#endregion

	#region IAP
	public void IAPSuscess(int type)
	{
		if (type == 50)
		{
			UILive.AddLife(gameConfig.liveEachPurchase);
		}
		else if (type == 903)
		{
			UILive.LimitedPass(180);
		}
		else if (type == 906)
		{
			UILive.LimitedPass(360);
		}
		else if (type == 912)
		{
			UILive.LimitedPass(720);
		}
		else if (type == 924)
		{
			UILive.LimitedPass(1440);
		}
		else if (type == 24)
		{
			UILive.InfiniteLife(1440);
		}
		else if (type == 900)
		{
			userData.isRemovedAds = type;
		}
		else if (type == 999)
		{
			userData.isRemovedAds = type;
		}
		else
		{
			UIToast.ShowError("NOT FOUND iap type");
		}
		SaveUserData(true);
		UIToast.ShowNotice("Thanks for loving me!");
		AnalyticsHelper.LogIAP(((IAPType)type).ToString(), "suscess");
	}
	public void IAPFail(int type)
	{
		AnalyticsHelper.LogIAP(((IAPType)type).ToString(), "fail");
		UIToast.ShowError("Something wrongs... please try again!");
	}
	public void IAPClick(int type)
	{
		AnalyticsHelper.LogIAP(((IAPType)type).ToString(), "click");
	}
	#endregion
	#region NOTIFICAITON

	private void SetNotification(string onAction)
	{
		NotifiHelper.CancelAll();
		NotifiHelper.SetLivesIsFull(UILive.livesMaxInSeconds);
		NotifiHelper.SetDailyReminder();
		UIGift.SetNotification();
		Debug.Log("SetNotification " + onAction);
	}

	/// <summary>
	/// Set by DoLoadGameData from the stored versions; used only to label a return without a
	/// notification as first or organic.
	/// </summary>
	private static bool isFirstOpen = false;
	private void CheckNotification(float timeDelay = 1)
	{
		DOVirtual.DelayedCall(1, () =>
		{
			NotifiHelper.CheckNotifiData(notiList =>
			{
				if (notiList != null && notiList.Any())
				{
					var notiOldest = notiList.OrderBy(x => System.DateTime.Parse(x.time)).FirstOrDefault(x => System.DateTime.Parse(x.time) < System.DateTime.Now);
					if (notiOldest != null)
					{
						Debug.Log(notiOldest.id.ToString() + " time: " + notiOldest.time + " rewardType: " + notiOldest.rewardType + " reward: " + notiOldest.rewardValue);
						AnalyticsHelper.Comback("PushLocal_" + notiOldest.id.ToString());

						// A reward value above 0 shows the matching gift and a notice by reward
						// type. A zero reward opens the automatic shop offer instead.
						if (notiOldest.rewardValue > 0)
						{
							if (notiOldest.id == DataType.RemiderZero)
							{
								UIGift.ShowGift(null, 0.25f, null);
							}
							else if (notiOldest.id == DataType.RemiderOne || notiOldest.id == DataType.RemiderTwo || notiOldest.id == DataType.RemiderThree)
							{
								UIGift.ShowGift(Gift.Set(notiOldest.id, System.DateTime.Now, notiOldest.rewardType, notiOldest.rewardValue, false), 0.25f, null, () =>
								{

								});
							}
							if (notiOldest.rewardType == RewardType.LiveInfinite)
							{
								if (notiOldest.id == DataType.RemiderZero)
								{
									UIToast.ShowNotice("Happy time is NOW ! " + notiOldest.rewardValue + " minutes Infinite live ...!");
								}
								else
								{
									UIToast.ShowNotice("Woo.... You've got " + notiOldest.rewardValue + " minutes Infinite live ...!");
								}

							}
							else if (notiOldest.rewardType == RewardType.Live)
							{
								if (notiOldest.id == DataType.RemiderZero)
								{
									UIToast.ShowNotice("Happy time is NOW ! " + notiOldest.rewardValue + " lives ...!");
								}
								else
								{

									UIToast.ShowNotice("Woo.... You've got " + notiOldest.rewardValue + " lives ...!");
								}
							}
						}
						else
						{
							UIIAP.ShowOffferAuto();
						}
					}
				}
				else
				{
					if (isFirstOpen)
					{
						AnalyticsHelper.Comback("First");
					}
					else
					{
						AnalyticsHelper.Comback("Organic");
					}

				}
			});
		});
	}
	#endregion

}
