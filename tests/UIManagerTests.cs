/*
 * Checks UIManager after a full game start: registered UIs opened, closed, fetched and cleared by
 * E_UI, popups cloned from a template, and the loading UI. Open and Close write to UILogs, so the
 * expected lists show how many times each ran.
 */
using Example;
using UnityEngine;
using Xunit;

namespace CommonFramework.Tests
{
    public class UIManagerTests : GameTest
    {
        [Fact]
        public void OpenAndCloseRunTheirProcessOncePerChangeUnderTheGroupParent()
        {
            StartGame();
            UIManager uiManager = UIManager.Instance;
            BaseUI<E_UI> mainUI = uiManager.Get(E_UI.MAIN);

            Assert.Equal("Normal", mainUI.transform.parent.name);
            // Opening the already-open MainUI returns it without a second Open log, and the
            // repeated Close is logged only once.
            Assert.Same(mainUI, uiManager.Open(E_UI.MAIN));
            uiManager.Close(E_UI.MAIN);
            uiManager.Close(E_UI.MAIN);

            Assert.False(mainUI.gameObject.activeSelf);
            Assert.Equal(new[] { "[UI] Open MainUI", "[UI] Close MainUI" }, UILogs);
            // POPUP has no registered UI, so Open gives null.
            Assert.Null(uiManager.Open(E_UI.POPUP));
        }

        [Fact]
        public void PopupIsANewCloneOutsideTheRegisteredUIs()
        {
            StartGame();
            var template = new GameObject("Notice", typeof(RectTransform), typeof(GameUI));

            BaseUI<E_UI> popup = UIManager.Instance.CreatePopup(template);

            Assert.NotSame(template, popup.gameObject);
            Assert.Equal("Notice(Clone)", popup.name);
            Assert.Equal("Popup", popup.transform.parent.name);
            // The clone starts inactive under the Popup group and is not added to the E_UI lookup.
            Assert.False(popup.gameObject.activeSelf);
            Assert.Null(UIManager.Instance.Get(E_UI.POPUP));
        }

        [Fact]
        public void LoadingUICloseWaitsOneFrame()
        {
            StartGame();
            UIManager.Instance.OpenLoadingUI();
            // The close waits one frame, so only Open is logged until Host.RunFrame runs.
            UIManager.Instance.CloseLoadingUI();

            Assert.Contains("[UI] Open LoadingUI", UILogs);
            Assert.DoesNotContain("[UI] Close LoadingUI", UILogs);

            Host.RunFrame(0.01f);

            Assert.Contains("[UI] Close LoadingUI", UILogs);
        }

        [Fact]
        public void ClearClosesAndDestroysTheRegisteredUIs()
        {
            StartGame();
            BaseUI<E_UI> mainUI = UIManager.Instance.Get(E_UI.MAIN);

            UIManager.Instance.Clear();
            // A frame is needed for the destroy to happen; == is used so the destroyed object
            // compares equal to null.
            Host.RunFrame(0.01f);

            Assert.True(mainUI == null);
            Assert.Null(UIManager.Instance.Get(E_UI.MAIN));
            Assert.Equal("[UI] Close MainUI", UILogs[UILogs.Count - 1]);
        }
    }
}
