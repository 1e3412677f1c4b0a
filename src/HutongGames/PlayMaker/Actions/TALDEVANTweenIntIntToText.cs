/*
 * Counts a UI Text's first number from a start int to an end int over duration seconds with a
 * DOTween tweener, shown beside a second number through m_textFormat. The action never calls
 * Finish: the state moves on through finishEvent, sent when the tween completes, or through
 * another transition, and OnExit then kills the tween.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace HutongGames.PlayMaker.Actions {

    [ActionCategory("VelvaLia")]
    [Tooltip("Animate Integer 1: tweened start to finish. Integer 2: Constant. Example: experience/Goal (50/100)")]
    public class TALDEVANTweenIntIntToText : FsmStateAction {

        public FsmObject m_text;

        [RequiredField]
        [Tooltip("Value 0 Start")]
        [UIHint(UIHint.FsmInt)]
        public FsmInt Value0Start;

        [UIHint(UIHint.FsmInt)]
        [RequiredField]
        [Tooltip("Value 0 End")]
        public FsmInt Value0End;

        [RequiredField]
        [UIHint(UIHint.FsmInt)]
        [Tooltip("Value 1")]
        public FsmInt Value1;

        [Tooltip("The duration of the tween")]
        [RequiredField]
        [UIHint(UIHint.FsmFloat)]
        public FsmFloat duration;

        /// <summary>
        /// A composite format where {0} gets the tweened value with group separators and {1} gets
        /// Value1, so 1234 and 2000 read as 1,234 / 2000 under a culture that uses commas.
        /// </summary>
        public string m_textFormat = "{0} / {1}";

        private Tweener tweener;

        [UIHint(UIHint.FsmEvent)]
        [ActionSection("Events")]
        public FsmEvent finishEvent;

        [ActionSection("Debug Options")]
        [UIHint(UIHint.FsmBool)]
        public FsmBool debugThis;

        public override void Reset() {
            base.Reset();
            Value0Start = new FsmInt() { UseVariable = true };
            Value0End = new FsmInt() { UseVariable = true };
            duration = new FsmFloat() { UseVariable = false };
            debugThis = new FsmBool { Value = false };
        }

        public override void OnEnter() {

            // Start and end are read once here, so changing those variables mid-tween has no
            // effect, while Value1 and m_textFormat are read again on every update.
            int val = Value0Start.Value;
            tweener = DOTween.To(() => val, x =>
            {
                val = x;
                ((Text)m_text.Value).text = string.Format(m_textFormat, val.ToString("N0"), Value1.Value);
            }, Value0End.Value, duration.Value);

            if (finishEvent != null) {
                tweener.OnComplete(() => Fsm.Event(finishEvent));
            }

            tweener.Play();
        }

        public override void OnExit() {
            // The tween ends with the state, so it neither writes on nor sends finishEvent after it.
            tweener.Kill();
        }

    }
}
