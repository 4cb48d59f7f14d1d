/*
 * Drives one shared modal message box. The static Show and Unlock fill the serialized title,
 * message and note texts, choose which buttons are visible, rebind their click handlers, then play
 * the attached UIAnimation. Awake registers the component as the static instance, so it must have
 * run before either entry point is called; until then Show and Unlock do nothing. Every button
 * click hides the box through the animation and passes the caller's callback to that Hide call.
 */
using UnityEngine.UI;
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;


    public class UIMesBox : MonoBehaviour
    {
        [SerializeField] private UIAnimation anim;
        [Header("Text")][SerializeField] private Text title;
        [SerializeField] private Text messages;
        [SerializeField] private Text note;
        [SerializeField] private int titleSize = 32;
        [Header("ButtonBase")][SerializeField] private Button cancelButton;
        [SerializeField] private Text cancelButtonContent;
        [SerializeField] private Button confirmButton;
        [SerializeField] private Text confirmButtonContent;
        [SerializeField] private Button watchAdsButton;
        [SerializeField] private Button closeButton;

        /// <summary>
        /// The most recently awakened box; every static call works through it.
        /// </summary>
        private static UIMesBox instance;

        public void Awake()
        {
            // If no animation is assigned in the inspector, the one on this GameObject is used.
            if (!anim) anim = GetComponent<UIAnimation>();
            instance = this;
        }

        public static void Show(string _title, string _mes, string _note = "", string buttonConfirmContent = "Ok",
            TweenCallback buttonRightAction = null, string buttonLeftContent = "Cancel", TweenCallback buttonLeftAction = null, bool showCloseButton = false, DG.Tweening.TweenCallback closeAction = null)
        {
            if (instance) 
            {
                // For example, titleSize 32 and title "Warning" produce the rich text
                // "<size=32>WARNING</size>".
                instance.title.text = "<size=" + instance.titleSize + ">" + _title.ToUpper() + "</size>";
                instance.messages.text = _mes;
                // The note is hidden when its text is null or empty and shown otherwise.
                instance.note.gameObject.SetActive(!string.IsNullOrEmpty(_note));
                instance.note.text = _note;

				// Only Unlock shows the ads button, so a regular message hides it again.
				instance.watchAdsButton.gameObject.SetActive(false);

				instance.SetConfirmButton(buttonConfirmContent, buttonRightAction);
                instance.SetCancelButton(buttonLeftContent, buttonLeftAction);
                instance.SetCloseButton(showCloseButton, closeAction);

                instance.anim.Show();
            }
        }

		public static void Unlock(string trackTitle, bool lastStageUnlockTemp, int mustGetStarsToUnlock, DG.Tweening.TweenCallback actionOnClickOk = null)
		{
			if (instance) {
				instance.watchAdsButton.gameObject.SetActive (true);

				// With lastStageUnlockTemp the message asks for a star count; otherwise it offers
				// the unlock directly, and the title gets no size tag.
				if (lastStageUnlockTemp) 
				{
					instance.title.text = "<size=" + instance.titleSize + ">" + "Unlock!?".ToUpper () + "</size>";
					instance.messages.text = "You must get " + mustGetStarsToUnlock + " stars of\n\n<size=32>“" + trackTitle.Trim().ToUpper() + "„</size>\n\nto unlock it";

				} else 
				{
					instance.title.text = "Unlock!?".ToUpper ();
					instance.messages.text = "Do you want to unlock\n\n<size=32>“" + trackTitle.Trim().ToUpper() + "„</size>";
				}			
			
				instance.note.gameObject.SetActive (false);

				// Confirm keeps its label and callback but is hidden, and cancel is hidden too.
				// That leaves the close button, which has no callback, and the ads button.
				instance.SetConfirmButton("Go to", actionOnClickOk, false);
				instance.SetCancelButton("", null, false);
				instance.SetCloseButton(true);

				instance.anim.Show ();
			}
		}

        private void SetConfirmButton(string content, TweenCallback action , bool active = true)
        {
            if (confirmButton)
            {
                if (confirmButtonContent)
                {
                    confirmButtonContent.text = content;
                }
                confirmButton.gameObject.SetActive(active);
                // Listeners are cleared first because the same button is reused on each call;
                // otherwise handlers from earlier boxes would also fire.
                confirmButton.onClick.RemoveAllListeners();
                confirmButton.onClick.AddListener(() =>
                {
                    // The action is not run here; it is handed to anim.Hide.
                    anim.Hide(action);
                });
            }
        }

        private void SetCancelButton(string content, TweenCallback action, bool active = true)
        {
            if (cancelButton)
            {
                if (cancelButtonContent)
                {
                    cancelButtonContent.text = content;
                }
                cancelButton.gameObject.SetActive(active);
                cancelButton.onClick.RemoveAllListeners();
                cancelButton.onClick.AddListener(() =>
                {
                    anim.Hide(action);
                });
            }
        }

        private void SetCloseButton(bool active = false, TweenCallback action = null)
        {
            if (closeButton)
            {
                closeButton.gameObject.SetActive(active);
                closeButton.onClick.RemoveAllListeners();
                closeButton.onClick.AddListener(() =>
                {
                    anim.Hide(action);
                });
            }
        }

        public static void Hide(TweenCallback onDone)
        {
            instance.anim.Hide(onDone);
        }
    }
