/*
 * Passes a clip name, an int priority and a volume between 0 and 1 to the SoundManager of
 * EchoServiceLocator.singleton on entry, then finishes at once.
 */
using Echo;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {

    [ActionCategory("VelvaLia")]
    [Tooltip("Plays the Audio Clip on InGameSoundManager with the given name.")]
    public class TALDEVANAudioPlayClip : FsmStateAction {
        public FsmString clipName;
        public FsmInt priority;
        [HasFloatSlider(0, 1)]
        public FsmFloat volume;

        public override void Reset() {
            clipName = string.Empty;
            priority = 128;
            volume = 1f;
        }

        public override void OnEnter() {
            // The four trailing flags are fixed here and cannot be set from the action's fields.
            EchoServiceLocator.singleton.SoundManager.PlayClip(clipName.Value, priority.Value, volume.Value, false, true, true, true);
            Finish();
        }

    }
}
