/*
 * Starts the game, presses Escape on the main menu and checks the message box that asks before
 * quitting: its title, its button labels and its hidden note. The confirm button, labelled Cancel,
 * hides the box without a quit. A second Escape then opens the box again, and its cancel button,
 * labelled Quit, must lead to a quit request within one second of engine time.
 */
using Stubs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game's UI framework as the menu uses it: the message box.</summary>
    public class FrameworkTests : GameTest
    {
        [Fact]
        public void EscapeOnTheMenuAsksBeforeQuittingAndRunsTheButtonChosen()
        {
            StartGame();
            var box = Engine.FindGameObject("Canvas/MesBox", true).GetComponent<UIAnimation>();
            Engine.PressKey(KeyCode.Escape);
            // Half a second of engine time gives the box time to reach IsShow before its texts are
            // read.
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
    }
}
