/*
 * Casts m_text to a UI Text on entry, writes the int's ToString form into it and finishes, so
 * later changes to the int are not shown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HutongGames.PlayMaker.Actions {
    [ActionCategory("VelvaLia")]
    [Tooltip("Plugs a integer into a text component")]
    public class TALDEVANIntToText : FsmStateAction {

        public FsmObject m_text;
        [Tooltip("Value")]
        [RequiredField]
        [UIHint(UIHint.FsmInt)]
        public FsmInt valueInt;

        public override void Reset() {
            base.Reset();
            valueInt = new FsmInt() { UseVariable = true };
        }

        public override void OnEnter() {
            ((Text)m_text.Value).text = valueInt.Value.ToString();
            Finish();
        }

    }
}
