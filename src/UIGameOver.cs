/*
 * Drives the end-of-round screen. Show adds the round's play time to the statistics, then either
 * opens a reborn (continue) panel with a countdown or goes straight to the animated result panel.
 * On the reborn path, RebornCountDown runs until time runs out or a Lives/Ads click reaches
 * Reborn, which hides the panel and has GameManager resume play. If time runs out, the result
 * panel follows. ShowResult chains the stat tweens, then the stars, stage unlock, screenshot and
 * interstitial check, and only then re-enables the buttons. The static counters rebornCount,
 * totalTimePlay and showInterstitialSuscess carry over between rounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIGameOver : GameData {
	/// <summary>
	/// Both panels' OnStatusChanged write here, and ShowResult also sets it to IsAnimation during
	/// its tween chain. Hide refuses to run while it reads IsAnimation unless told otherwise.
	/// </summary>
	public UIAnimStatus Status;

	[SerializeField]
	private UIAnimation animResult;
	[SerializeField]
	private UIAnimation animReborn;

	[Header("Stars")]
	[SerializeField]
	private Image[] starImages;

	[Header("Stage Info")]
	[SerializeField]
	private Text stageNameTxt;
	[SerializeField]
	private Text stageSubName;
	[SerializeField]
	private Text scoreTxt;
	[SerializeField]
	private string scoreFormat = "{0}";

	[Header("Accurate Info")]
	[SerializeField]
	private Text accurateTxt;
	[SerializeField]
	private string accurateFormat = "{0}<size=14>%</size>";

	[Header("Combo Info")]
	[SerializeField]
	private Text comboTxt;
	[SerializeField]
	private string comboFormat = "<size=14>x</size>{0}";

	[Header("Rank Info")]
	[SerializeField]
	private Text rankTxt;
	[SerializeField]
	private string rankFormat = "{0}";

	[Header("Buttons")]
	[SerializeField]
	private Button buttonBack;
	[SerializeField]
	private Button buttonRestart;
	[SerializeField]
	private Button buttonNext;
	[SerializeField]
	private Button buttonShare;
	[SerializeField]
	private Image imageShare;

	[Header("Reborn")]
	[SerializeField]
	private Text continueType;
	[SerializeField]
	private Text continueDes;
	[SerializeField]
	private Button buttonRebornLives;
	[SerializeField]
	private Text buttonRebornLivesCost;
	[SerializeField]
	private Button buttonRebornAds;
	[SerializeField]
	private Button buttonRebornCancel;

	[SerializeField]
	private Image rebornCountDownImage;
	[SerializeField]
	private Transform rebornDotTransform;
	[SerializeField]
	private Text rebornCountDownTxt;
	[SerializeField]
	private int rebornTime = 5;
	/// <summary>
	/// Seconds counted by RebornCountDown. Hide and ShowResult push it to 999 so the loop test
	/// fails, cancel adds one second, and a failed ad video resets it to 0, which restarts the full
	/// countdown.
	/// </summary>
	private float rebornElapsedTime;
	private RebornType rebornType;
	private RebornBy rebornBy;

	/// <summary>
	/// Recomputed in Show from rebornCount, so each reborn in a run costs more; the cost is never
	/// below 1.
	/// </summary>
	private static int rebornLiveCost = 1;
	/// <summary>
	/// Reborns in the current run. It sets the cost and decides between the lives and ads buttons.
	/// Back, Next and Restart reset it; a countdown that simply expires does not.
	/// </summary>
	private static int rebornCount = 0;
	public static float totalTimePlay = 0f;
	/// <summary>
	/// Interstitials that reported success. At 3 or more, Show reveals the remove-ads suggestion,
	/// and CheckTimePlayToShowAds adds it (capped at 2) to the play-time threshold.
	/// </summary>
	private static int showInterstitialSuscess = 0;

	[Header("Suggestion")]
	[SerializeField]
	private GameObject suggestRemoveInterstitialAds;

	private static UIGameOver instance;

	private void Awake() {
		instance = this;

		// Add event for button
		buttonBack.onClick.RemoveAllListeners();
		buttonBack.onClick.AddListener(() => {
			Back();
			SoundController.Play("ui-click");
		});
		buttonRestart.onClick.RemoveAllListeners();
		buttonRestart.onClick.AddListener(() => {
			Restart();
		});
		buttonNext.onClick.RemoveAllListeners();
		buttonNext.onClick.AddListener(() => {
			Next();
			SoundController.Play("ui-click");
		});

		// Share
		if (buttonShare) {
			buttonShare.onClick.RemoveAllListeners();
			buttonShare.onClick.AddListener(() => {
				Share();
				SoundController.Play("ui-click");
			});
		}

		// Reborn
		if (buttonRebornLives) {
			buttonRebornLives.onClick.RemoveAllListeners();
			buttonRebornLives.onClick.AddListener(() => {
				RebornClick(RebornBy.Lives);
				SoundController.Play("ui-click");
			});
		}
		if (buttonRebornAds) {
			buttonRebornAds.onClick.RemoveAllListeners();
			buttonRebornAds.onClick.AddListener(() => {
				RebornClick(RebornBy.Ads);
				SoundController.Play("ui-click");
			});
		}
		if (buttonRebornCancel) {
			buttonRebornCancel.onClick.RemoveAllListeners();
			buttonRebornCancel.onClick.AddListener(() => {
				RebornCancel();
				SoundController.Play("ui-select");
			});
		}

		// Events
		animResult.OnStatusChanged += delegate(UIAnimStatus s){
			Status = s;
		};
		animReborn.OnStatusChanged += delegate(UIAnimStatus s){
			Status = s;
		};
	}

	public void Show() {
		// Update statistic first
		totalTimePlay += GameStatistics.TimePlay;
		// totalTimePlay is cumulative across rounds until an interstitial or rewarded ad resets
		// it, so only this round's time goes to the stage and user totals.
		GameData.curStage.totalTimePlay += GameStatistics.TimePlay;
		GameData.userData.totalTimePlay += GameStatistics.TimePlay;
		GameData.userData.totalPlay++;

		// Check time to suggestion remove ads
		suggestRemoveInterstitialAds.SetActive(showInterstitialSuscess >= 3);

		stageNameTxt.text = GameData.curStage.name.ToUpper();
		stageSubName.text = GameData.curStage.nameSub.ToUpper();

		if (buttonShare) {
			buttonShare.gameObject.SetActive(false);
		}

		// Init for readraw
		for (int i = 0; i < starImages.Length; i++) {
			UIAnimation.DoMoveZ(starImages[i].transform, 0f, -1200f, 0f, 0f);
			UIAnimation.DoAlpha(starImages[i], 0f, 0f, 0f, 0f);
		}

		// Reborn property
		rebornType = GameData.gameConfig.rebornType;

		// Reborn single condition
		if ((rebornType == RebornType.Continue
			&& GameStatistics.Process >= 9
			&& GameStatistics.Process >= GameData.curStage.process
			|| GameStatistics.Stars > 0)
			&& GameStatistics.Stars < 3
		) {
			// Init show reborn
			rebornElapsedTime = 0f;
			// Cost = rebornCount * rebornLiveCostScale + rebornLiveCost, floored at 1. Example:
			// scale 2, base 1, after one reborn gives 1*2+1 = 3.
			rebornLiveCost = rebornCount * GameData.gameConfig.rebornLiveCostScale + GameData.gameConfig.rebornLiveCost;
			if (rebornLiveCost <= 0) {
				rebornLiveCost = 1;
			}
			if (rebornCountDownImage) {
				rebornCountDownImage.fillAmount = 1f;
			}
			if (rebornDotTransform) {
				rebornDotTransform.SetRotation2D(0f);
			}
			if (rebornCountDownTxt) {
				rebornCountDownTxt.text = rebornTime.ToString();
			}

			// Button reborn by lives
			if (buttonRebornLivesCost) {
				buttonRebornLivesCost.text = "- " + rebornLiveCost;
			}

			// Continue text
			if (continueDes != null) {
				// The message is picked in order. Under 20% to the next star shows that gap.
				// Otherwise, no stored best or a score at most 10 below it gives the NEW BEST
				// teaser or the slogan. Anything else shows max combo or NEW RECORD.
				if (GameStatistics.ProcessToStar < 20) {
					// When the next star count is 1 the number is white and the word is singular;
					// otherwise it is plural and uncoloured.
					continueDes.text = "Need <size=32><color=#FFFFFF>" + GameStatistics.ProcessToStar + "</color></size> % more to get " + ((GameStatistics.Stars + 1) == 1 ? "<size=32><color=#FFFFFF>" + (GameStatistics.Stars + 1) + "</color></size> star" : "<size=32>" + (GameStatistics.Stars + 1) + "</size> stars");
				}
				else if (GameData.curStage.score <= 0 || GameStatistics.Score <= GameData.curStage.score && GameData.curStage.score - GameStatistics.Score <= 10) {
					if (GameStatistics.ProcessToBest < 5) {
						// Random.Range with ints excludes the upper bound, so 1–5 is added.
						// Example: ProcessToBest 3 shows 4 to 8.
						var percent = GameStatistics.ProcessToBest + UnityEngine.Random.Range(1, 6);
						continueDes.text = "Need <size=32><color=#FFFFFF>" + percent + "</color></size>% more for <size=32><color=#FFFFFF>NEW BEST</color></size>";
					}
					else {
						continueDes.text = GameManager.musicSlogan;
					}
				}
				else {
					if (GameStatistics.Score <= GameData.curStage.score) {
						continueDes.text = "Max combo <size=32><color=#FFFFFF>" + GameStatistics.ComboMax + "</color></size> " + GameStatistics.RankMax + " ...!";
					}
					else {
						continueDes.text = "Wow... <size=32><color=#FFFFFF>NEW RECORD</color></size> has been set ...!";
					}
				}
			}
			else {
				Debug.LogWarning("[UiGameOver.Show] continueDes == null");
			}

			// Continue type
			if (continueType != null) {
				if (rebornType == RebornType.Continue) {
					continueType.text = "from last process";
				}
				else {
					continueType.text = "from last checkpoint";
				}
			}
			else {
				Debug.LogWarning("[UiGameOver.Show] continueType == null");
			}

			// Check reborn count
			if (rebornCount < GameData.gameConfig.rebornCountOnlyAds) {
				buttonRebornLives.gameObject.SetActive(true);
				buttonRebornAds.gameObject.SetActive(false);
			}
			else {
				buttonRebornLives.gameObject.SetActive(false);
				buttonRebornAds.gameObject.SetActive(true);
			}

			// Show reborn panel then show result
			animReborn.Show(null, delegate() {
				StartCoroutine(RebornCountDown());
			}, true);
		}
		// Show result
		else {
			ShowResult();
		}
	}

	public void Hide(TweenCallback actionOnHideCompleted = null, bool returnIfIsAnimation = true) {
		// Reads Status == IsAnimation || (a loading toast that is not hidden).
		if (Status == UIAnimStatus.IsAnimation || UIToast.toastType == UIToast.ToastType.Loading && UIToast.Status != UIAnimStatus.Hide) {
			if (returnIfIsAnimation) {
				Debug.LogWarning("Waiting for animation DONE");
				return;
			}
		}

		// Stops the countdown and forces elapsed past rebornTime. The callback runs only through
		// the Hide of a panel that is currently showing, so with neither shown it never fires.
		StopAllCoroutines();
		rebornElapsedTime = 999f;
		if (animResult.Status == UIAnimStatus.IsShow) {
			animResult.Hide(actionOnHideCompleted);
		}
		if (animReborn.Status == UIAnimStatus.IsShow) {
			animReborn.Hide(actionOnHideCompleted);
		}
	}

	//----------------------------------------
	// Reborn
	//----------------------------------------
	private IEnumerator RebornCountDown() {
		// Time advances only while no popup is showing, so the store opened from the lives path
		// pauses the countdown. The loop ends once elapsed reaches rebornTime, whether by frames,
		// cancel or the 999 set by Hide.
		GameManager.ShowMainMenu(true);
		var lastRemainProcessPercent = 0f;
		string timeStr = "";
		string timeStrN = "";
		while (rebornElapsedTime < rebornTime) {
			if (UIManager.CurPopup == null || UIManager.CurPopup.status != UIAnimStatus.IsShow) {
				// The fraction is taken before adding deltaTime. Example: rebornTime 5, elapsed 2
				// gives 0.6, so fill 0.6 and the dot at 216°.
				lastRemainProcessPercent = 1f - rebornElapsedTime / rebornTime;

				rebornElapsedTime += Time.deltaTime;

				if (rebornCountDownImage) {
					rebornCountDownImage.fillAmount = lastRemainProcessPercent;
				}
				if (rebornDotTransform) {
					rebornDotTransform.SetRotation2D(lastRemainProcessPercent * 360f);
				}
				if (rebornCountDownTxt) {
					// "#0" rounds to a whole number, e.g. 4.7 left shows "5". Text, pulse and tick
					// change only when that rounded value changes.
					timeStrN = (rebornTime - rebornElapsedTime).ToString(@"#0");
					if (timeStr != timeStrN) {
						timeStr = timeStrN;
						rebornCountDownTxt.text = timeStr;
						UIAnimation.DoScale(rebornCountDownTxt.transform, 1.2f, 0.25f, 0f, true);

						// The first update (from "" to "5") happens within 0.5 s, so it gets no
						// tick; later ticks alternate sfx_timer_0/1 by parity.
						if (rebornElapsedTime >= 0.5f)
							SoundController.Play("sfx_timer_" + (int.Parse(timeStr) % 2));
					}
				}
			}
			yield return null;
		}

		// Hide reborn popup then show result
		animReborn.Hide(() => {
			ShowResult();
		});
	}

	private void ShowResult() {
		// Stop reborn count down then show result
		StopAllCoroutines();
		rebornElapsedTime = 999f;

		// The 3 s loading toast covers the tween chain; it is later replaced by the unlock or
		// record toast, or hidden.
		UIToast.ShowLoading("", 3f);

		GameManager.ShowMainMenu(true);

		// The buttons stay disabled until the delayed call at the end of the chain.
		buttonBack.interactable = false;
		buttonRestart.interactable = false;
		buttonNext.interactable = false;


		animResult.Show(null, delegate() {
			Status = UIAnimStatus.IsAnimation;
			
			// Current play
			// Score
			UIAnimation.DoNumber(scoreTxt, 0, GameStatistics.Score, scoreFormat, delegate() {
				// Acc
				UIAnimation.DoNumber(accurateTxt, 0, GameStatistics.Accurate, accurateFormat, delegate() {
					// Combo
					UIAnimation.DoNumber(comboTxt, 0, GameStatistics.Combo, comboFormat, delegate() {
						// Rank
						rankTxt.DOText(GameStatistics.Rank, 0.25f, true, ScrambleMode.Uppercase).OnComplete(() => {
							// Stars
							if (GameStatistics.Stars > 0) {
								SoundController.Play("sfx_star_" + GameStatistics.Stars);
								for (int i = 0; i < starImages.Length; i++) {
									if (i < GameStatistics.Stars) {
										float animTime = 0.25f;
										// Stars are staggered by 0.15 s per index, e.g. the third
										// starts at 0.3 s.
										float animTimeDelay = 0.15f * i;

										UIAnimation.DoAlpha(starImages[i], 0f, 0.9f, animTime, animTimeDelay);
										UIAnimation.DoMoveZ(starImages[i].transform, -1200f, 0f, animTime, animTimeDelay);
									}
								}
							}
							var newstar = GameStatistics.Stars;
							// For stage indices 0–2, once the stage has 5, 10 or 15 plays
							// (5*(index+1)) and its stored stars are ≤ index, unlockStage receives
							// 2 whatever was earned. Example: index 1, 10 plays, stored 1 star
							// gives 2.
							if (GameData.curStage.index < 3 && GameData.curStage.totalPlay >= 5*(GameData.curStage.index + 1))
							{
								if (GameData.curStage.stars <= GameData.curStage.index) newstar =  2;
							}
							// Unlock
							Stage next = GameManager.unlockStage(newstar);
							// A non-null result is treated as the newly unlocked stage and flagged
							// unlock = 1 here.
							if (next != null) {
								UIToast.ShowUnlock("Unlocked <color=#BE0A19>" + next.name.ToUpper() + "</color> ...!");
								next.unlock = 1;

								AppsflyerHelper.Log(AppsflyerHelper.eventId.level_up);
								FirebaseHelper.LogAmaSong(EvvezoEvent.level_up);
							}
							else {
								// Check top 1 best rank
								if (GameStatistics.Score > GameData.curStage.score) {
									UIToast.ShowNotice("<color=#BE0A19>" + GameStatistics.RankMax + " ...NEW RECORD</color> ...!");
								}
								else {
									UIToast.Hide(true);
								}
							}

							GameManager.UpdateCurrentStage();

							DOVirtual.DelayedCall(0.5f, () => {
								// Try screenshot to show result
								if (GameStatistics.Stars == 3) {
									UIManager.TakeScreenShot();
									DOVirtual.DelayedCall(0.25f, () => {
										CheckScreenShot();
									});
								}
								else {
									CheckScreenShot();
								}

								CheckTimePlayToShowAds();

								buttonBack.interactable = true;
								buttonRestart.interactable = true;
								buttonNext.interactable = true;

								Status = UIAnimStatus.IsShow;
							});
						});
					});
				});
			});
			
		});
	}

	private void CheckTimePlayToShowAds() {
		// Skipped entirely under the unlimited pass or two specific isRemovedAds values.
		if (GameData.userData.isUnLimitedPass || GameData.userData.isRemovedAds == 900 || GameData.userData.isRemovedAds == 999) {
			Debug.Log($"isUnLimitedPass: {GameData.userData.isUnLimitedPass} isRemovedAds: {(IAPType)GameData.userData.isRemovedAds}");
			return;
		}

		// Threshold grows with successes. Example: base 120 and reduce 30 after one success gives
		// 150.
		var timePlayToShowAds = GameData.gameConfig.timePlayToShowAds + GameData.gameConfig.timePlayReduceToShowAds * Mathf.Min(showInterstitialSuscess, 2);
		UILog.Log($"totalTimePlay: {totalTimePlay.ToString("#0.0")} timePlayToShowAds: {timePlayToShowAds} showInterstitialSuscess: {Mathf.Min(showInterstitialSuscess, 2)}");

		// unlockStage is called again here with the earned stars, not the adjusted value
		// ShowResult passed.
		if (GameStatistics.Stars == 3 || totalTimePlay >= timePlayToShowAds || GameManager.unlockStage(GameStatistics.Stars) != null) {
			// Show ads
			if (GameManager.AdInterstitial) {
				GameManager.AdInterstitial.Show((bool success) => {
					if (success) {
						showInterstitialSuscess++;
						// Only a successful interstitial resets the play-time counters and counts
						// toward the cap.
						totalTimePlay = 0;
						GameStatistics.TimePlay = 0;
					}
				});
				return;
			}
		}
		else {
			if (GameManager.AdInterstitial) {
				GameManager.AdInterstitial.Load();
			}

			// Show remove ads
			GameManager.UIIAP.ShowOffferAuto();
		}
	}

	//----------------------------------------
	// Events
	//----------------------------------------
	// Back
	private void Back() {
		// The work runs in Hide's callback, so a click during an animation does nothing, and
		// rebornCount resets only once hiding completes.
		Hide(delegate(){
			rebornCount = 0;
			GameManager.Back();

			AnalyticsHelper.LogInGame(InGameEvent.Back);
		});
	}

	// Next
	private void Next() {
		Hide(delegate(){
			rebornCount = 0;
			GameManager.Next();

			AnalyticsHelper.LogInGame(InGameEvent.Next);
		});
	}

	// Share
	private void Share() {
		UIManager.ShareScreenshotInGame("Can you BEAT me!?", "");
	}
	/// <summary>
	/// The share button stays hidden until a screenshot sprite arrives.
	/// </summary>
	private void CheckScreenShot() {
		if (buttonShare != null && imageShare != null) {
			buttonShare.gameObject.SetActive(false);

			UIManager.GetScreenShot(delegate(Sprite s) {
				if (s != null) {
					imageShare.sprite = s;
					buttonShare.gameObject.SetActive(true);
				}
				else {
					Debug.LogWarning("Screenshot InGame NOT found!");
				}
			});
		}
	}

	// Restart
	private void Restart() {
		// With no life to spend, the screen stays up and the store opens instead.
		if (!GameManager.UILive.IsCanPlay) {
			UIToast.ShowError(LocalizedManager.Key("base_NotEnoughtLiveToContinue"));
			GameManager.UIIAP.Show(IAPType.All);
			return;
		}

		Hide(delegate() {
			GameManager.Restart();
			
			rebornCount = 0;
			GameData.curStage.totalRestart++;

			AnalyticsHelper.LogInGame(InGameEvent.Restart);
		});
	}

	//----------------------------------------
	// Reborn
	//----------------------------------------
	public void RebornClick(RebornBy by) {
		rebornBy = by;

		// Reborn by ads
		if (rebornBy == RebornBy.Ads) {
			// Progress and user data are saved before the video plays.
			GameManager.UpdateCurrentStage();
			GameManager.SaveUserData(false);

			GameManager.AdVideoReward.Show((bool success) => {
				if (success) {
					RebornByAds();
				}
				else {
					// A failed or skipped video resets the timer, giving the full countdown again.
					rebornElapsedTime = 0f;
				}
					
			}, "Reborn");
		}
		// Reborn by lives
		else {
			GameManager.ShowMainMenu(true);

			// Reborn ok
			if (GameData.userData.lives >= rebornLiveCost ||
			    GameData.userData.isUnLimitedPass ||
			    GameData.userData.liveInfinityCountDown > 0) {
				RebornByLive();
			}
			// Not enough live to reborn
			else {
				UIToast.ShowNotice(LocalizedManager.Key("base_NotEnoughtLiveToContinue"));
				GameManager.UIIAP.Show(IAPType.All);
			}
		}
	}

	public void RebornByAds() {
		Reborn(0, delegate() {
			totalTimePlay = 0;
			GameStatistics.TimePlay = 0;

			GameData.curStage.totalAdRewarded++;

			AnalyticsHelper.LogInGame(InGameEvent.RebornAds);
		});
	}
	public void RebornByLive() {
		// Acts only while the panel is showing, lives were chosen and time remains; otherwise
		// nothing happens.
		if (animReborn.status == UIAnimStatus.IsShow) {
			if (rebornBy == RebornBy.Lives) {
				if (rebornElapsedTime < rebornTime) {
					Reborn(-rebornLiveCost, delegate() {
						AnalyticsHelper.LogInGame(InGameEvent.RebornLives);
					});
				}
			}
		}
	}

	public void Reborn(int lives, Action onDone) {
		// Lives are applied before hiding: ads pass 0, and lives pass the negative cost to deduct.
		GameManager.UILive.AddLife(lives);

		// false makes Hide proceed even mid-animation, so the reborn always resumes play.
		Hide(delegate() {
			if (rebornType == RebornType.Continue) {
				GameManager.Reborn(GameStatus.REBORNCONTINUE);
			} else {
				GameManager.Reborn(GameStatus.REBORNCHECKPOINT);
				// Checkpoint mode also rewinds the progress bar to the checkpoint time.
				GameManager.UIProcess.SetProcess(GameManager.UIProcess.timeCheckpoint, 0.1f);
			}

			// Statistic
			rebornCount++;
			GameData.curStage.totalReborn++;

			// Done event
			if (onDone != null) {
				onDone();
			}
		}, false);
	}

	private void RebornCancel() {
		// Adds one second rather than ending the countdown. Example: elapsed 1.2 of 5 becomes 2.2.
		rebornElapsedTime++;
	}

	public bool IsRerbornCancel {
		get {
			// The getter has a side effect: each read while the panel is showing and time remains
			// advances the timer one second and returns true.
			if (animReborn.status == UIAnimStatus.IsShow && rebornElapsedTime < rebornTime) {
				rebornElapsedTime ++;
				return true;
			}

			return false;
		}
	}
}
