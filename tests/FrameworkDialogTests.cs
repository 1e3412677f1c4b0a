/*
 * Tests UIManager dialogs on the start scene's UI. Dialogs are instantiated by name from
 * BootScene.UIPrefabs under the manager, tracked as current and previous, and reused, swapped or
 * toggled. When closed they are destroyed, or only deactivated when KeepAliveAfterClosed is set.
 * Several tests change prefab BaseSettings or private manager fields through the Set and Call
 * helpers, then advance time with EngineHost so that DOTween open and close tweens play. Button
 * presses arrive as the "UIButtonPressed" signal on TaldevanSignalManager, and the Android calls
 * made are read back from AndroidJavaObject.Calls.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;
using VelvaLia;
using Xunit;

namespace Tests
{
    /// <summary>The dialog system (UIManager, UIDialogBase, SignalButton, UI3DDialogBase) on the start's UI and dialogs.</summary>
    public class FrameworkDialogTests : StartTest
    {
        static UIManager Ui => UIManager.singleton;

        /// <summary>
        /// Finds the prefab whose GameObject has the given name, or null if there is none.
        /// </summary>
        static UIDialogBase Prefab(string name)
        {
            return BootScene.UIPrefabs.Find(d => d.name == name);
        }

        /// <summary>
        /// Emits the signal the left popup menu's profile button sends when it is pressed.
        /// </summary>
        static void PressProfile()
        {
            TaldevanSignalManager.Instance.EmitSignal<string, object>("UIButtonPressed", "PopupMenuLeft_ProfileButton", 0);
        }

        [Fact]
        public void ShowsReusesAndClosesDialogsByName()
        {
            Assert.Equal("main", AndroidJavaObject.Calls[^1].Args[0]);
            // Calls already recorded are counted here so that only calls made during this test are
            // compared at the end.
            int from = AndroidJavaObject.Calls.Count;
            Boot();

            // Passing true makes GetChildDialog return an instance even if none exists yet. It is
            // a clone under the manager and is not opening, because it has no open tweens.
            UIDialogBase title = Ui.GetChildDialog("TitleUI", true);
            Assert.Equal("TitleUI(Clone)", title.name);
            Assert.Same(Ui.transform, title.transform.parent);
            Assert.False(title.isOpening);
            // Showing a dialog that is already present returns the same instance instead of a
            // second copy.
            Assert.Same(title, Ui.ShowDialog("TitleUI"));
            Assert.Equal("TitleUI", Ui.CurrDialog);

            // Closing a showing dialog returns true and makes it the previous dialog.
            Assert.True(Ui.CloseDialog("TitleUI"));
            Assert.Equal("TitleUI", Ui.PrevDialog);
            Ui.CloseDialog("PopupMenuLeft");
            // The profile press comes after its menu was closed, and no profile dialog appears.
            PressProfile();
            EngineHost.Frame();
            // Without keep-alive, a closed dialog is destroyed by the end of the frame, so a
            // second close returns false.
            Assert.True(title == null);
            Assert.False(Ui.IsDialogShowing("ProfileDialog"));
            Assert.False(Ui.IsDialogShowing("TitleUI"));
            Assert.False(Ui.CloseDialog("TitleUI"));
            Assert.Null(Ui.ShowDialog("NoSuchDialog"));
            Assert.Equal(new[] { "x_main", "x_main", "x_other", "x_other" }, AndroidJavaObject.Calls.Skip(from).Where(c => c.Method == "ShowMsg").Select(c => c.Args[0]));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void PreloadedDialogsAreKeptAliveSwappedAndToggled()
        {
            Boot();
            // The settings are changed after Boot, and InitializeUI is then called again through
            // reflection so that the preload takes effect.
            Prefab("PauseDialog").BaseSettings.IsPreloaded = true;
            Prefab("PauseDialog").BaseSettings.KeepAliveAfterClosed = true;
            Call(Ui, "InitializeUI");

            // Passing false only looks the dialog up. The preloaded instance exists but is
            // inactive until it is shown.
            UIDialogBase preloaded = Ui.GetChildDialog("PauseDialog", false);
            Assert.False(preloaded.gameObject.activeSelf);
            Assert.Same(preloaded, Ui.ShowDialog("PauseDialog"));
            Assert.True(preloaded.gameObject.activeSelf);

            // The first dialog becomes current and the second is closed. Because it is kept alive,
            // it is deactivated rather than destroyed.
            Ui.SwapDialogs("GameHud", "PauseDialog");
            Assert.False(preloaded.gameObject.activeSelf);
            Assert.Equal("GameHud", Ui.CurrDialog);
            Assert.Equal("PauseDialog", Ui.PrevDialog);
            // Toggling closes a showing dialog, which takes a frame, and shows a hidden one.
            Ui.ToggleDialog("GameHud");
            EngineHost.Frame();
            Assert.False(Ui.IsDialogShowing("GameHud"));
            Ui.ToggleDialog("GameHud");
            Assert.True(Ui.IsDialogShowing("GameHud"));
            Assert.Same(preloaded, Ui.ShowDialog("PauseDialog"));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void TheInputBlockerCoversTheDialogsWhileInputIsOff()
        {
            GameObject blocker = new GameObject("Blocker", typeof(RectTransform));
            blocker.transform.SetParent(Ui.transform, false);
            // The blocker is set through reflection before Boot, so the booted manager uses it.
            Set(Ui, "InputBlocker", blocker);
            Boot();

            Ui.DisableInput();
            Assert.True(blocker.activeSelf);
            // DisableInput moves the blocker to the last sibling, so it is drawn over every
            // dialog.
            Assert.Equal(Ui.transform.childCount - 1, blocker.transform.GetSiblingIndex());
            Ui.EnableInput();
            Assert.False(blocker.activeSelf);
        }

        [Fact]
        public void ANormalizedPositionMapsOntoTheUiPlane()
        {
            Assert.Equal(new Vector3(500, 600, 15), Ui.GetUIPosFromNormalizedPos(new Vector3(1, 1, 0)));

            // and back: a point straight ahead of the UI camera is in the middle of the screen
            FieldInfo uiCamera = typeof(UIManager).GetField("s_uiCamera", BindingFlags.NonPublic | BindingFlags.Static);
            // The UI camera is swapped for a new camera at the origin facing +z, so a point at (0,
            // 0, 10) lies at the centre of its view. The old camera is restored in finally.
            Camera previous = UIManager.UICamera;
            uiCamera.SetValue(null, new GameObject("UICamera").AddComponent<Camera>());
            try
            {
                Vector3 middle = UIManager.GetObjectNormalizedPosition(new Vector3(0, 0, 10));
                Assert.Equal(0.5f, middle.x, 4);
                Assert.Equal(0.5f, middle.y, 4);
            }
            finally { uiCamera.SetValue(null, previous); }
        }

        [Fact]
        public void DialogTweensGateButtonsAndDriveTheScrim()
        {
            Boot();
            // The popup is closed and a frame is run so that the next show instantiates from the
            // prefab edited below.
            Ui.CloseDialog("PopupMenuLeft");
            EngineHost.Frame();
            UIDialogBase menu = Prefab("PopupMenuLeft");
            menu.gameObject.AddComponent<CanvasGroup>();
            DOTweenAnimation open = menu.gameObject.AddComponent<DOTweenAnimation>();
            open.animationType = DOTweenAnimationType.Scale;
            open.isFrom = true;
            open.optionalBool0 = true;
            open.endValueFloat = 0f;
            open.duration = 0.5f;
            DOTweenAnimation close = menu.gameObject.AddComponent<DOTweenAnimation>();
            close.animationType = DOTweenAnimationType.Fade;
            close.targetType = TargetType.CanvasGroup;
            close.duration = 0.25f;
            menu.BaseSettings.OpenTweens.Add(open);
            menu.BaseSettings.CloseTweens.Add(close);
            // On open the scrim gets "Show" and the clip name is sent as the "PlayAudioClip"
            // signal. On close the scrim gets "Close".
            menu.BaseSettings.OpenScrimBehaviour = UIDialogBase.ScrimBehaviour.Show;
            menu.BaseSettings.CloseScrimBehaviour = UIDialogBase.ScrimBehaviour.Close;
            menu.BaseSettings.OpenClipName = "Level Up";
            Animator scrim = new GameObject("Scrim").AddComponent<Animator>();
            Set(Ui, "UIScrim", scrim);
            List<string> clips = new List<string>();
            TaldevanSignalManager.Instance.SubscribeToSignal<string>("PlayAudioClip", clips.Add);

            UIDialogBase d = Ui.ShowDialog("PopupMenuLeft");
            Button profile = d.transform.Find("ProfileButton").GetComponent<Button>();
            Assert.True(d.isOpening);
            // The CanvasGroup alpha is 0 right after the show and reaches 1 after one frame.
            Assert.Equal(0f, d.GetComponent<CanvasGroup>().alpha);
            Assert.True(scrim.GetBool("Show"));
            Assert.Equal(new[] { "Level Up" }, clips);
            // Clicks made while the open tween is running are ignored, and the same click works
            // once it is done.
            profile.onClick.Invoke();
            Assert.False(Ui.IsDialogShowing("ProfileDialog"));

            EngineHost.Frame();
            Assert.Equal(1f, d.GetComponent<CanvasGroup>().alpha);
            EngineHost.RunFor(0.25f);
            // At 0.25 s into the 0.5 s scale tween the dialog is still opening, at a partial
            // scale. At 0.55 s it is done, at full scale.
            Assert.True(d.isOpening);
            Assert.InRange(d.transform.localScale.x, 0.01f, 0.99f);
            EngineHost.RunFor(0.3f);
            Assert.False(d.isOpening);
            Assert.Equal(1f, d.transform.localScale.x, 3);
            profile.onClick.Invoke();
            Assert.True(Ui.IsDialogShowing("ProfileDialog"));

            // showing it again while it closes cancels the close
            Ui.CloseDialog("PopupMenuLeft");
            Assert.True(d.isClosing);
            Assert.True(scrim.GetBool("Close"));
            EngineHost.RunFor(0.1f);
            Assert.Same(d, Ui.ShowDialog("PopupMenuLeft"));
            Assert.False(d.isClosing);
            EngineHost.RunFor(0.6f);
            Assert.False(d == null);
            Assert.False(d.isOpening);

            Ui.CloseDialog(d);
            // 0.3 s is longer than the 0.25 s fade, so the dialog has been destroyed by then.
            EngineHost.RunFor(0.3f);
            Assert.True(d == null);

            // kept alive, it plays its tweens again on its later shows and closes
            menu.BaseSettings.KeepAliveAfterClosed = true;
            d = Ui.ShowDialog("PopupMenuLeft");
            EngineHost.RunFor(0.6f);
            Ui.CloseDialog(d);
            EngineHost.RunFor(0.3f);
            Assert.False(d.gameObject.activeSelf);
            Assert.Same(d, Ui.ShowDialog("PopupMenuLeft"));
            EngineHost.RunFor(0.25f);
            // The reshown instance plays its scale tween again, and its next close fades again.
            Assert.InRange(d.transform.localScale.x, 0.01f, 0.99f);
            EngineHost.RunFor(0.3f);
            Ui.CloseDialog(d);
            EngineHost.RunFor(0.1f);
            Assert.InRange(d.GetComponent<CanvasGroup>().alpha, 0.01f, 0.99f);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void ThreeDimensionalDialogFacesTheMainCamera()
        {
            Vector3 cam = Boot().CameraMgr.GetCurrentChaseCamera().transform.position;
            UI3DDialogBase sign = new GameObject("Sign").AddComponent<UI3DDialogBase>();
            // The sign is placed 5 units along +x from the chase camera. After a frame its forward
            // points along +x, that is, along the line from the camera to the sign.
            sign.transform.position = cam + new Vector3(5, 0, 0);
            EngineHost.Frame();
            Vector3 forward = sign.transform.forward;
            Assert.Equal(1f, forward.x, 4);
            Assert.Equal(0f, forward.z, 4);

            // shown by name without a parent, it sits at the UI
            GameObject prefab = new GameObject("Sign3D");
            prefab.transform.SetParent(PrefabHolder().transform);
            // A prefab added to UIPrefabs at run time can be shown by name right away.
            BootScene.UIPrefabs.Add(prefab.AddComponent<UI3DDialogBase>());
            UIDialogBase shown = Ui.ShowDialog("Sign3D");
            Assert.Same(Ui.transform, shown.transform.parent);
            Assert.Equal(Ui.transform.position, shown.transform.position);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
