/*
 * A store popup that shows IAP panels and runs a time-limited unlimited-pass offer whose window is
 * kept in PlayerPrefs. Show picks the panel, opens a new offer window only when none is active,
 * toggles the timer UI and plays the show animation. ShowOffferAuto throttles automatic offers by
 * elapsed time and picks a 12h, 6h or 3h pass from user counters. While the window is open,
 * UpateLimitedTimeOfffer refreshes the remaining time every half second; Show or OnEnable starts
 * it, and OnDisable stops it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIIAP : MonoBehaviour {
	[SerializeField]
	private UIAnimation anim;

	[SerializeField]
	private ButtonIAP buttonLiveByAds;

	[Header("Limited Offer")]
	[SerializeField]
    private Button limitedTimeButton;
	[SerializeField]
	private GameObject limitedTime;
	[SerializeField]
	private Text limitedTimeOfferTxt;
	/// <summary>
	/// Filled with "End in ", then hours, minutes and seconds.
	/// </summary>
	[SerializeField]
	private string limitedTimeOfferFormat = "{0}{1}:{2}:{3}";

	[Space(10f)]
	[SerializeField]
	private List<IAPPanel> panels;

	/// <summary>
	/// Cached string forms of the stored DateTimes. Empty means they have not been read yet.
	/// </summary>
	private string limitedTimeStart;
	private string limitedLastTimeShow;

	// Save/Load from PlayerPrefs
	private int limitedHours = -1;
	/// <summary>
	/// -1 means "not loaded": the first get reads PlayerPrefs, and every set writes through and
	/// saves at once.
	/// </summary>
	private int limitedType = -1;
	/// <summary>
	/// Not persisted. Each automatic offer lengthens the wait before the next by 5 minutes.
	/// </summary>
	private int ShowLimitedOfferCount;
	public int LimitedOfferHours {
		get {
			if (limitedHours == -1) {
				limitedHours = PlayerPrefs.GetInt("limitedHours", 0);
			}
			return limitedHours;	
		}
		set {
			limitedHours = value;
			PlayerPrefs.SetInt("limitedHours", limitedHours);
			PlayerPrefs.Save();
		}
	}
	public IAPType LimitedOfferType {
		get {
			if (limitedType == -1) {
				limitedType = PlayerPrefs.GetInt("limitedType", (int)IAPType.All);
			}
			return (IAPType)limitedType;	
		}
		set {
			limitedType = (int)value;
			PlayerPrefs.SetInt("limitedType", limitedType);
			PlayerPrefs.Save();
		}
	}
	public DateTime LimitedTimeStart {
		get {
			if (string.IsNullOrEmpty(limitedTimeStart)) {
				// The 1999 default with 0 hours means a fresh install has no active offer. Values
				// are written and parsed with the current culture's date format.
				limitedTimeStart = PlayerPrefs.GetString("limitedTimeStart", new DateTime(1999, 1, 1).ToString());
			}
			return DateTime.Parse(limitedTimeStart);		
		}
		set {
			if (limitedTimeStart != value.ToString()) {
				limitedTimeStart = value.ToString();
			}

			PlayerPrefs.SetString("limitedTimeStart", limitedTimeStart);
			PlayerPrefs.Save();
		}
	}
	
	public DateTime LimitedLastTimeShow {
		get{
			if (string.IsNullOrEmpty(limitedLastTimeShow)) {
				// With nothing stored, the default is now, so the first automatic check compares
				// against the present time.
				limitedLastTimeShow = PlayerPrefs.GetString("limitedLastTimeShow", DateTime.Now.ToString());
			}
			return System.DateTime.Parse(limitedLastTimeShow);
		}
		set{
			if (limitedLastTimeShow != value.ToString()) {
				limitedLastTimeShow = value.ToString();
			}
			PlayerPrefs.SetString("limitedLastTimeShow", limitedLastTimeShow);
			PlayerPrefs.Save();
		}
	}

	//----------------------------------------
	// Main
	//----------------------------------------
	private void Awake() {
		if (anim == null) {
			anim = GetComponent<UIAnimation>();
		}
		if (limitedTimeButton) {
			limitedTimeButton.gameObject.SetActive(false);
			limitedTimeButton.onClick.AddListener(()=>{
				Show(LimitedOfferType);
			});
		}
	}

	//----------------------------------------
	// Methods
	//----------------------------------------

	public void Show(IAPType panelType = IAPType.All) {
		Show(panelType, null, null);
	}
	public void ShowOffferAuto(){
		if (!GameManager.userData.isUnLimitedPass){
			// The wait grows with the count. Example: after two offers, the next needs 10 minutes
			// since the last.
			if (LimitedLastTimeShow.AddMinutes(5*ShowLimitedOfferCount) < DateTime.Now){
				LimitedLastTimeShow = DateTime.Now;
				ShowLimitedOfferCount++;
				
				// Tiers are tested largest first. A counter at 0 passes every modulo, so it picks
				// 12h. If no tier matches, the time and count are still updated but nothing is
				// shown.
				if (GameManager.userData.totalPlay % 120 == 0 || GameManager.userData.session % 12 == 0 || GameManager.userData.totalStars % 12 == 0 || GameManager.userData.totalStagesUnlocked % 12 == 0){
				
					Show(IAPType.UnlimitedPass12h);

				}else if (GameManager.userData.totalPlay % 60 == 0 || GameManager.userData.session % 6 == 0 || GameManager.userData.totalStars % 6 == 0 || GameManager.userData.totalStagesUnlocked % 6 == 0){
				
					Show(IAPType.UnlimitedPass6h);

				}else if (GameManager.userData.totalPlay % 30 == 0 ||  GameManager.userData.totalStars % 3 == 0 || GameManager.userData.session % 3 == 0 || GameManager.userData.totalStagesUnlocked % 3 == 0){
					
					Show(IAPType.UnlimitedPass3h);

				}
			}
		}
	}

	public void Show(IAPType panelType, TweenCallback onStart = null, TweenCallback onDone = null) {
		StopAllCoroutines();

		if (panelType == IAPType.All) {
			if (buttonLiveByAds) {
				string finalTitle 		= string.Concat(LocalizedManager.Key("base_Get"), " ", GameManager.gameConfig.liveEachAds, " ", LocalizedManager.Key("base_Lives").ToLower(), " ", LocalizedManager.Key("base_Free").ToLower());
				string finalDescription = LocalizedManager.Key("base_WatchAVideo");
				string finalPrice 		= LocalizedManager.Key("base_Free");
				buttonLiveByAds.SetData(finalTitle, finalDescription, finalPrice);
			}
		}

		// A running offer keeps its type and end time even if a different pass is requested.
		if (!IsLimitedTimeOffer) {
			if (panelType == IAPType.UnlimitedPass3h) {
				LimitedOfferHours = 3;
				LimitedTimeStart = DateTime.Now;
				LimitedOfferType = panelType;
			}
			else if (panelType == IAPType.UnlimitedPass6h) {
				LimitedOfferHours = 6;
				LimitedTimeStart = DateTime.Now;
				LimitedOfferType = panelType;
			}
			else if (panelType == IAPType.UnlimitedPass12h) {
				LimitedOfferHours = 12;
				LimitedTimeStart = DateTime.Now;
				LimitedOfferType = panelType;
			}
		}

		if (limitedTime) {
			limitedTime.SetActive(IsLimitedTimeOffer);
		}
		if (limitedTimeButton) {
			limitedTimeButton.gameObject.SetActive(IsLimitedTimeOffer);
		}

		// Falls back to the general panel when no panel matches the type or no offer window is
		// open.
		if (panels.Any(x => x.type == panelType) == false || !IsLimitedTimeOffer) {
			panelType = IAPType.All;
		}

		foreach (var panel in panels) {
			panel.IsShow = (panel.type == panelType);
		}

		//-----------------

		if (panelType == IAPType.All) {
			limitedTime.SetActive(false);
		}

		//------------------

		// Show stopped the countdown above; OnEnable starts it again only when the panel was hidden.
		if (isActiveAndEnabled && IsLimitedTimeOffer) {
			StartCoroutine(UpateLimitedTimeOfffer());
		}

		anim.Show (onStart, onDone);
	}

	public void Hide(TweenCallback action) {
		anim.Hide (action);
	}

	//----------------------------------------
	// Events

	public void OnSuscess(IAPType productId) {
		Debug.Log(productId);
	}

	private void OnEnable() {
		// The countdown coroutine starts when the object is enabled; Show starts it when the object
		// is already active.
		if (IsLimitedTimeOffer) {
			StartCoroutine(UpateLimitedTimeOfffer());
		}
		else {
			StopAllCoroutines();
		}
	}

	private void OnDisable() {
		StopAllCoroutines ();
	}

	private bool IsLimitedTimeOffer {
		get {
			if (DateTime.Now >= LimitedTimeStart) {
				// The window includes both its start and end instants.
				return DateTime.Now <= LimitedTimeStart.AddHours(LimitedOfferHours);
			}
			return false;
		}
	}

	private IEnumerator UpateLimitedTimeOfffer() {
		while (IsLimitedTimeOffer) {
			// Time Left
			var timeLeft = LimitedTimeStart.AddHours(LimitedOfferHours) - DateTime.Now;
			var timeLeftText = string.Format(limitedTimeOfferFormat, 
				"End in ",
				timeLeft.Hours.ToString("#00"), 
				timeLeft.Minutes.ToString("#00"), 
				timeLeft.Seconds.ToString("#00")
			);
			limitedTimeOfferTxt.text = timeLeftText;

			// Next only half second less
			yield return new WaitForSeconds(0.5f);
		}
	}

}
