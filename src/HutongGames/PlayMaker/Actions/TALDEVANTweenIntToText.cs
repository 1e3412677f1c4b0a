/*
 * Counts a UI Text from a start int to an end int over duration seconds with a DOTween tweener,
 * showing each step with group separators. Finish is never called. If finishEvent is set, it is
 * sent on completion, and OnExit kills the tween whichever way the state is left.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace HutongGames.PlayMaker.Actions {

    [ActionCategory("VelvaLia")]
    [Tooltip("Animate integer from and to value and put result in text field")]
    public class TALDEVANTweenIntToText : FsmStateAction {

        public FsmObject m_text;

        [RequiredField]
        [UIHint(UIHint.FsmInt)]
        [Tooltip("Start value")]
        public FsmInt startInt;

        [Tooltip("End value")]
        [RequiredField]
        [UIHint(UIHint.FsmInt)]
        public FsmInt endInt;

        [Tooltip("The duration of the tween")]
        [RequiredField]
        [UIHint(UIHint.FsmFloat)]
        public FsmFloat duration;

        private Tweener tweener;

        [UIHint(UIHint.FsmEvent)]
        [ActionSection("Events")]
        public FsmEvent finishEvent;

        [ActionSection("Debug Options")]
        [UIHint(UIHint.FsmBool)]
        public FsmBool debugThis;

        public override void Reset() {
            base.Reset();
            startInt = new FsmInt() { UseVariable = true };
            endInt = new FsmInt() { UseVariable = true };
            duration = new FsmFloat() { UseVariable = false };
            debugThis = new FsmBool { Value = false };
        }

        public override void OnEnter() {

            // Both lambdas capture the local val: the getter reports it to DOTween, and the setter
            // stores each new step in it before writing the text.
            int val = startInt.Value;
            tweener = DOTween.To(() => val, x =>
            {
                val = x;
                ((Text)m_text.Value).text = val.ToString("N0");
            }, endInt.Value, duration.Value);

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
