/*
 * Drives PlayMaker actions by hand in the order a state runs them: Reset for defaults, then field
 * assignments, then OnEnter, with OnUpdate or engine time advanced through EngineHost.RunFor for
 * actions that keep running. The first test covers one-shot setting and lookup actions. The second
 * boots the start scene, opens the results dialog and binds three tween actions to its FSM, so
 * their finish events land in fsm.ReceivedEvents. The third plays a clip through the booted
 * SoundManager.
 */
using System.Globalization;
using Echo;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.UI;
using VelvaLia;
using Xunit;

namespace Tests
{
    /// <summary>The PlayMaker actions, run as an FSM state runs them: Reset, OnEnter, OnUpdate.</summary>
    public class FrameworkActionsTests : StartTest
    {
        [Fact]
        public void SettingAndLookupActionsApplyAndFinish()
        {
            // With everyFrame set, the action stays unfinished after OnEnter, and each OnUpdate
            // applies whatever the FsmBool holds at that moment.
            EnableFog fog = new EnableFog { everyFrame = true, enableFog = true };
            fog.OnEnter();
            Assert.True(RenderSettings.fog);
            Assert.False(fog.Finished);
            // The value is changed after entering, so the following assertion holds only if
            // OnUpdate reads the FsmBool again instead of keeping the value it saw on entry.
            fog.enableFog.Value = false;
            fog.OnUpdate();
            Assert.False(RenderSettings.fog);

            // The GUI starts enabled, so the false checked below can only come from the action.
            Assert.True(PlayMakerGUI.Instance.enabled);
            EnableGUI gui = new EnableGUI();
            gui.Reset();
            gui.enableGUI = false;
            gui.OnEnter();
            Assert.False(PlayMakerGUI.Instance.enabled);

            PlayMakerFSM owner = new GameObject("Car").AddComponent<PlayMakerFSM>();
            GameObject body = new GameObject("Body"), wheel = new GameObject("Wheel");
            body.transform.SetParent(owner.transform);
            wheel.transform.SetParent(body.transform);
            // The action needs Fsm because an empty FsmOwnerDefault resolves to the FSM's own
            // GameObject, here "Car". The child name is a slash path searched from there.
            FindChild find = new FindChild { Fsm = owner.Fsm };
            find.Reset();
            find.gameObject = new FsmOwnerDefault();
            find.childName = "Body/Wheel";
            find.storeResult = new FsmGameObject();
            find.OnEnter();
            Assert.Same(wheel, find.storeResult.Value);
            // A path that does not resolve stores null rather than leaving the previous match in
            // place, and the action finishes either way.
            find.childName = "Body/Nope";
            find.OnEnter();
            Assert.Null(find.storeResult.Value);
            Assert.True(find.Finished);

            Text label = new GameObject("Label").AddComponent<Text>();
            TALDEVANIntToText toText = new TALDEVANIntToText();
            toText.Reset();
            // The Text reaches the action through an FsmObject. 42 has fewer than four digits, so
            // no group separator shows up.
            toText.m_text = new FsmObject { Value = label };
            toText.valueInt.Value = 42;
            toText.OnEnter();
            Assert.Equal("42", label.text);
        }

        [Fact]
        public void TweenActionsCountUpAndSendTheirFinishEvent()
        {
            // Pinned to en-US so that the tweened numbers are formatted with a comma as the
            // thousands separator. The finally block restores the caller's culture.
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            try
            {
                Boot();
                Trigger("Go To Results");
                ResultsDialog2Controller results = (ResultsDialog2Controller)UIManager.singleton.ShowDialog("ResultsDialog2");
                PlayMakerFSM fsm = results.m_fsm;
                Text coins = results.m_coinsText, xp = results.m_barxpText;
                Slider bar = results.m_bar;

                // Binding to the results FSM is what makes finishEvent arrive in
                // fsm.ReceivedEvents.
                TALDEVANTweenIntToText count = new TALDEVANTweenIntToText { Fsm = fsm.Fsm };
                count.Reset();
                count.m_text = new FsmObject { Value = coins };
                count.startInt.Value = 0;
                count.endInt.Value = 1234;
                count.duration.Value = 0.5f;
                count.finishEvent = new FsmEvent("Counted");
                count.OnEnter();

                TALDEVANTweenIntIntToText ratio = new TALDEVANTweenIntIntToText { Fsm = fsm.Fsm };
                ratio.Reset();
                ratio.m_text = new FsmObject { Value = xp };
                ratio.Value0Start.Value = 0;
                ratio.Value0End.Value = 1234;
                // Value1 is a plain int and is printed without grouping, which gives "1,234 /
                // 5000" at the end.
                ratio.Value1 = 5000;
                ratio.duration.Value = 0.5f;
                ratio.OnEnter();

                TALDEVANTweenSliderBar fill = new TALDEVANTweenSliderBar { Fsm = fsm.Fsm };
                fill.Reset();
                fill.m_slider = new FsmObject { Value = bar };
                fill.barStart.Value = 0.2f;
                fill.barEnd.Value = 0.8f;
                fill.duration.Value = 0.5f;
                fill.finishEvent = new FsmEvent("Filled");
                fill.OnEnter();
                // OnEnter puts the slider at barStart straight away, before any time passes.
                Assert.Equal(0.2f, bar.value);

                // Halfway through the 0.5 s tweens the count lies strictly between its endpoints.
                // Only the event already sent by the results flow has arrived by then.
                EngineHost.RunFor(0.25f);
                Assert.InRange(int.Parse(coins.text, NumberStyles.AllowThousands), 1, 1233);
                Assert.Single(fsm.ReceivedEvents);
                // The total is now 0.55 s, past the duration, so every tween holds its exact end
                // value.
                EngineHost.RunFor(0.3f);
                Assert.Equal("1,234", coins.text);
                Assert.Equal("1,234 / 5000", xp.text);
                Assert.Equal(0.8f, bar.value, 4);
                // ratio has no finishEvent, so it sends nothing. The other two events arrive in
                // the order their actions were entered.
                Assert.Equal(new[] { "BeginResults", "Counted", "Filled" }, fsm.ReceivedEvents);
                // The tween action reports completion through its event and does not mark itself
                // Finished.
                Assert.False(count.Finished);

                // a state left before its tween ends takes the tween with it: no more text, no finish event
                ratio.finishEvent = new FsmEvent("Ratio");
                // Entering again restarts the ratio tween from Value0Start.
                ratio.OnEnter();
                EngineHost.RunFor(0.25f);
                // OnExit at 0.25 s stops the tween, so the text stays at its midway value and
                // "Ratio" is never sent.
                ratio.OnExit();
                string left = xp.text;
                EngineHost.RunFor(0.3f);
                Assert.Equal(left, xp.text);
                Assert.NotEqual("1,234 / 5000", left);
                Assert.DoesNotContain("Ratio", fsm.ReceivedEvents);
            }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void AudioActionPlaysTheClipThroughTheSoundManager()
        {
            SoundManager sound = Boot().SoundManager;
            TALDEVANAudioPlayClip play = new TALDEVANAudioPlayClip();
            play.Reset();
            // The clip is looked up by name, and its AudioSource sits on a child of the
            // SoundManager named "Audio: " followed by the clip name.
            play.clipName = "Level Up";
            play.priority = 64;
            play.OnEnter();
            // Playing is one-shot: the action finishes within OnEnter.
            Assert.True(play.Finished);
            AudioSource source = sound.transform.Find("Audio: Level Up").GetComponent<AudioSource>();
            Assert.True(source.isPlaying);
            // The action's priority field is passed on to the AudioSource.
            Assert.Equal(64, source.priority);
            Assert.Empty(EngineHost.Exceptions);
        }
    }
}
