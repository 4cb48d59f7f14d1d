using System;
using System.Collections.Generic;
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game's UI framework as its screens use it: popups, the message box, localized texts, toasts, saves.</summary>
    public class FrameworkTests : GameTest
    {
        private const int TestScene = 90;

        /// <summary>Loads a scene made by build, filled as the start's scenes are.</summary>
        private static void LoadScene(Action build)
        {
            Engine.RegisterScene(TestScene, "Test", build);
            Engine.LoadSceneNow(TestScene);
            Engine.Step();
        }

        private static UIPopup Popup(string name)
        {
            var popup = new GameObject(name).AddComponent<UIPopup>();
            popup.navigation = UIAnimation.NavigationType.Popup;
            popup.gameObject.AddComponent<HideOnStart>();
            return popup;
        }

        [Fact]
        public void PopupOpenedAndClosedByItsButtonsGoesThroughItsStatesAndEvents()
        {
            UIPopup popup = null;
            Button open = null;
            LoadScene(() =>
            {
                var canvas = new GameObject("Canvas").transform;
                open = new GameObject("Open").AddComponent<Button>();
                open.transform.SetParent(canvas, false);
                popup = Popup("Settings");
                popup.transform.SetParent(canvas, false);
                popup.buttonShow = open;
            });
            Assert.Equal(UIAnimStatus.IsHide, popup.Status);
            var states = new List<UIAnimStatus>();
            var events = new List<string>();
            popup.OnStatusChanged += s => states.Add(s);
            popup.OnStart.AddListener(() => events.Add("start"));
            popup.OnShowCompleted.AddListener(() => events.Add("shown"));
            popup.OnHideCompleted.AddListener(() => events.Add("hidden"));

            Assert.True(Pointer.Click(open.gameObject));
            Assert.Equal(UIAnimStatus.IsAnimation, popup.Status);
            Assert.True(Engine.RunUntil(() => popup.Status == UIAnimStatus.IsShow, 1f));
            Assert.Same(popup, UIManager.CurPopup);
            Assert.Equal(1f, popup.GetComponent<CanvasGroup>().alpha);

            Assert.True(Pointer.Click(popup.buttonClose.gameObject));
            Assert.True(Engine.RunUntil(() => popup.Status == UIAnimStatus.IsHide, 1f));
            Assert.False(popup.gameObject.activeSelf);
            Assert.Null(UIManager.CurPopup);

            Assert.Equal(new[] { UIAnimStatus.IsAnimation, UIAnimStatus.IsShow, UIAnimStatus.IsAnimation, UIAnimStatus.IsHide }, states);
            Assert.Equal(new[] { "start", "shown", "hidden" }, events);
        }

        [Fact]
        public void ThePopupShownBeforeIsCurrentAgainWhenTheTopOneHides()
        {
            UIPopup first = null, second = null;
            LoadScene(() =>
            {
                first = Popup("First");
                second = Popup("Second");
            });
            first.Show();
            Engine.Run(0.5f);
            second.Show();
            Engine.Run(0.5f);
            Assert.Same(second, UIManager.CurPopup);

            bool done = false;
            second.Hide(() => done = true);
            Assert.False(done);
            Engine.Run(0.5f);
            Assert.True(done);
            Assert.Same(first, UIManager.CurPopup);

            // Showing what is shown already only runs the callbacks.
            int calls = 0;
            first.Show(() => calls++, () => calls++);
            Assert.Equal(2, calls);
            Assert.Equal(UIAnimStatus.IsShow, first.Status);
        }

        [Fact]
        public void EscapeOnTheMenuAsksBeforeQuittingAndRunsTheButtonChosen()
        {
            StartGame();
            var box = Engine.FindGameObject("Canvas/MesBox", true).GetComponent<UIAnimation>();
            Engine.PressKey(KeyCode.Escape);
            Engine.Run(0.5f);
            Assert.Equal(UIAnimStatus.IsShow, box.Status);
            Assert.Equal("<size=32>QUIT...!?</size>", Engine.FindGameObject("MesBox/title", false).GetComponent<Text>().text);
            Assert.Equal("Cancel", Engine.FindGameObject("MesBox/confirmButtonContent", false).GetComponent<Text>().text);
            Assert.False(Engine.FindGameObject("MesBox/note", true).activeSelf);

            Assert.True(Pointer.Click(Engine.FindGameObject("MesBox/confirmButton", false)));
            Engine.Run(0.5f);
            Assert.Equal(UIAnimStatus.IsHide, box.Status);
            Assert.False(Engine.QuitRequested);

            Engine.PressKey(KeyCode.Escape);
            Engine.Run(0.5f);
            Assert.Equal("Quit", Engine.FindGameObject("MesBox/cancelButtonContent", false).GetComponent<Text>().text);
            Assert.True(Pointer.Click(Engine.FindGameObject("MesBox/cancelButton", false)));
            Assert.True(Engine.RunUntil(() => Engine.QuitRequested, 1f));
        }

        [Fact]
        public void LocalizedTextShowsTheTablesTextInItsStyle()
        {
            UILocalizedText label = null;
            LoadScene(() =>
            {
                label = new GameObject("Label").AddComponent<UILocalizedText>();
                label.Key = "base_Loading";
                label.textStyle = UILocalizedText.TextStyle.ToUpper;
            });
            Text text = label.GetComponent<Text>();
            Assert.Equal("LOADING...", text.text);

            label.Key = "base_Free";
            Assert.Equal("FREE", text.text);
            // A key the table lacks reads as the key itself.
            label.Key = "base_NoSuchKey";
            Assert.Equal("BASE_NOSUCHKEY", text.text);
        }

        [Fact]
        public void ToastNoticeHidesByItselfWhileALoadingToastWaitsForHide()
        {
            StartGame();
            Text message = Engine.FindGameObject("Toast/message", true).GetComponent<Text>();
            Assert.Equal(UIAnimStatus.IsHide, UIToast.Status);

            UIToast.ShowNotice(LocalizedManager.Key("base_ThankYouForWatchingAds"));
            Engine.Run(0.5f);
            Assert.Equal(UIAnimStatus.IsShow, UIToast.Status);
            Assert.Equal("Thank you for watching!", message.text);
            UIToast.Hide(true);
            Engine.Run(0.5f);
            Assert.Equal(UIAnimStatus.IsShow, UIToast.Status);
            Engine.Run(2.5f);
            Assert.Equal(UIAnimStatus.IsHide, UIToast.Status);

            UIToast.ShowLoading("Loading...");
            Engine.Run(5f);
            Assert.Equal(UIAnimStatus.IsShow, UIToast.Status);
            Assert.True(Engine.FindGameObject("Toast/loadingIcon", false).activeSelf);
            UIToast.Hide(true);
            Engine.Run(0.5f);
            Assert.Equal(UIAnimStatus.IsHide, UIToast.Status);
        }

    }
}
