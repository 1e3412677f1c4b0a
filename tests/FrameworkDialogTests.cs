using System;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;
using VelvaLia;
using Xunit;

namespace Tests
{
    /// <summary>A dialog that records what it was shown with and the buttons it heard.</summary>
    public class FrameworkTestDialog : UIDialogBase
    {
        [NonSerialized] public List<string> Heard = new List<string>();
        [NonSerialized] public object Param;

        public override void OnShow(object parameter = null)
        {
            Param = parameter;
            base.OnShow(parameter);
        }

        protected override void OnUIButtonPressed(string buttonType, object parameter)
        {
            Heard.Add(buttonType + ":" + parameter);
        }
    }

    /// <summary>The dialog system: UIManager, UIDialogBase, SignalButton, UI3DDialogBase.</summary>
    public class FrameworkDialogTests : ScreensTest
    {
        static List<string> NativeMessages()
        {
            return AndroidJavaObject.Calls.FindAll(c => c.ClassName == "com.hwgame.pro.MainActivity" && c.Method == "ShowMsg")
                .ConvertAll(c => (string)c.Args[0]);
        }

        [Fact]
        public void ShowsReusesAndClosesDialogsByName()
        {
            AndroidJavaObject.Calls.Clear();
            FrameworkTestDialog title = Dialog<FrameworkTestDialog>("TitleUI");
            SignalButton("Play", title.transform, "Play", 3);
            UIManager ui = Ui;

            FrameworkTestDialog shown = (FrameworkTestDialog)ui.ShowDialog("TitleUI", 7);
            Assert.Equal("TitleUI(Clone)", shown.name);
            Assert.Same(ui.transform, shown.transform.parent);
            Assert.Equal(7, shown.Param);
            Assert.False(shown.isOpening);
            Assert.Equal("TitleUI", ui.CurrDialog);
            Assert.Same(shown, ui.ShowDialog("TitleUI", 8));
            Assert.Equal(7, shown.Param);

            shown.GetComponentInChildren<Button>().onClick.Invoke();
            Assert.Equal(new[] { "Play:3" }, shown.Heard);

            Assert.True(ui.CloseDialog("TitleUI"));
            Assert.Equal("TitleUI", ui.PrevDialog);
            Press("Late");
            Assert.Single(shown.Heard);
            EngineHost.Frame();
            Assert.True(shown == null);
            Assert.False(ui.IsDialogShowing("TitleUI"));
            Assert.False(ui.CloseDialog("TitleUI"));
            Assert.Null(ui.ShowDialog("NoSuchDialog"));
            Assert.Equal(new[] { "main", "x_main", "x_main", "x_other", "x_other" }, NativeMessages());
            AssertNoExceptions();
        }

        [Fact]
        public void PreloadedDialogsAreKeptAliveSwappedAndToggled()
        {
            FrameworkTestDialog pause = Dialog<FrameworkTestDialog>("PauseDialog");
            pause.BaseSettings.IsPreloaded = true;
            pause.BaseSettings.KeepAliveAfterClosed = true;
            Dialog<FrameworkTestDialog>("GameHud");
            UIManager ui = Ui;

            UIDialogBase preloaded = ui.GetChildDialog("PauseDialog", false);
            Assert.False(preloaded.gameObject.activeSelf);
            Assert.Same(preloaded, ui.ShowDialog("PauseDialog"));
            Assert.True(preloaded.gameObject.activeSelf);

            ui.SwapDialogs("GameHud", "PauseDialog");
            Assert.False(preloaded.gameObject.activeSelf);
            Assert.Equal("GameHud", ui.CurrDialog);
            Assert.Equal("PauseDialog", ui.PrevDialog);
            ui.ToggleDialog("GameHud");
            EngineHost.Frame();
            Assert.False(ui.IsDialogShowing("GameHud"));
            ui.ToggleDialog("GameHud");
            Assert.True(ui.IsDialogShowing("GameHud"));
            Assert.Same(preloaded, ui.ShowDialog("PauseDialog"));

            GameObject blocker = Node("Blocker", ui.transform);
            Set(ui, "InputBlocker", blocker);
            ui.DisableInput();
            Assert.True(blocker.activeSelf);
            Assert.Equal(ui.transform.childCount - 1, blocker.transform.GetSiblingIndex());
            ui.EnableInput();
            Assert.False(blocker.activeSelf);
            Assert.Equal(new Vector3(500, 600, 15), ui.GetUIPosFromNormalizedPos(new Vector3(1, 1, 0)));
            AssertNoExceptions();
        }

        [Fact]
        public void DialogTweensGateButtonsAndDriveTheScrim()
        {
            FrameworkTestDialog shop = Dialog<FrameworkTestDialog>("ShopDialog");
            CanvasGroup group = shop.gameObject.AddComponent<CanvasGroup>();
            DOTweenAnimation open = shop.gameObject.AddComponent<DOTweenAnimation>();
            open.animationType = DOTweenAnimationType.Scale;
            open.isFrom = true;
            open.optionalBool0 = true;
            open.endValueFloat = 0f;
            open.duration = 0.5f;
            DOTweenAnimation close = shop.gameObject.AddComponent<DOTweenAnimation>();
            close.animationType = DOTweenAnimationType.Fade;
            close.targetType = TargetType.CanvasGroup;
            close.duration = 0.25f;
            shop.BaseSettings.OpenTweens.Add(open);
            shop.BaseSettings.CloseTweens.Add(close);
            shop.BaseSettings.OpenScrimBehaviour = UIDialogBase.ScrimBehaviour.Show;
            shop.BaseSettings.CloseScrimBehaviour = UIDialogBase.ScrimBehaviour.Close;
            shop.BaseSettings.OpenClipName = "Whoosh";
            SignalButton("Buy", shop.transform, "Buy", 1);
            Animator scrim = new GameObject("Scrim").AddComponent<Animator>();
            Set(Ui, "UIScrim", scrim);
            List<string> clips = new List<string>();
            TaldevanSignalManager.Instance.SubscribeToSignal<string>("PlayAudioClip", clips.Add);

            FrameworkTestDialog d = (FrameworkTestDialog)Ui.ShowDialog("ShopDialog");
            Button buy = d.GetComponentInChildren<Button>();
            Assert.True(d.isOpening);
            Assert.Equal(0f, d.GetComponent<CanvasGroup>().alpha);
            Assert.True(scrim.GetBool("Show"));
            Assert.Equal(new[] { "Whoosh" }, clips);
            buy.onClick.Invoke();
            Assert.Empty(d.Heard);

            EngineHost.Frame();
            Assert.Equal(1f, d.GetComponent<CanvasGroup>().alpha);
            EngineHost.RunFor(0.25f);
            Assert.True(d.isOpening);
            Assert.InRange(d.transform.localScale.x, 0.01f, 0.99f);
            EngineHost.RunFor(0.3f);
            Assert.False(d.isOpening);
            Assert.Equal(1f, d.transform.localScale.x, 3);
            buy.onClick.Invoke();
            Assert.Equal(new[] { "Buy:1" }, d.Heard);

            // showing it again while it closes cancels the close
            Ui.CloseDialog("ShopDialog");
            Assert.True(d.isClosing);
            Assert.True(scrim.GetBool("Close"));
            EngineHost.RunFor(0.1f);
            Assert.Same(d, Ui.ShowDialog("ShopDialog"));
            Assert.False(d.isClosing);
            EngineHost.RunFor(0.6f);
            Assert.False(d == null);
            Assert.False(d.isOpening);

            Ui.CloseDialog(d);
            EngineHost.RunFor(0.3f);
            Assert.True(d == null);
            AssertNoExceptions();
        }

        [Fact]
        public void ThreeDimensionalDialogFacesTheMainCamera()
        {
            GameObject cam = new GameObject("Camera");
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            UI3DDialogBase sign = new GameObject("Sign").AddComponent<UI3DDialogBase>();
            sign.transform.position = new Vector3(5, 0, 0);
            EngineHost.Frame();
            Vector3 forward = sign.transform.forward;
            Assert.Equal(1f, forward.x, 4);
            Assert.Equal(0f, forward.z, 4);
        }
    }
}
