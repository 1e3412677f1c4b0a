/*
 * Moves a UI Slider's value from barStart to barEnd over duration seconds with a DOTween float
 * tweener, taking both ends once on entry. The action does not finish by itself. If finishEvent is
 * assigned, it fires when the tween completes, and OnExit kills the tween when the state is left.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace HutongGames.PlayMaker.Actions {

    [ActionCategory("VelvaLia")]
    [Tooltip("Animate integer from and to value and put result in text field")]
    public class TALDEVANTweenSliderBar : FsmStateAction {

        public FsmObject m_slider;

        [Tooltip("Bar Start Value")]
        [RequiredField]
        [UIHint(UIHint.FsmInt)]
        public FsmFloat barStart;

        [UIHint(UIHint.FsmInt)]
        [Tooltip("Bar End Value")]
        [RequiredField]
        public FsmFloat barEnd;

        [UIHint(UIHint.FsmFloat)]
        [Tooltip("The duration of the tween")]
        [RequiredField]
        public FsmFloat duration;

        private Tweener tweener;

        [UIHint(UIHint.FsmEvent)]
        [ActionSection("Events")]
        public FsmEvent finishEvent;

        [UIHint(UIHint.FsmBool)]
        [ActionSection("Debug Options")]
        public FsmBool debugThis;

        public override void Reset() {
            base.Reset();
            barStart = new FsmFloat() { UseVariable = true };
            barEnd = new FsmFloat() { UseVariable = true };
            duration = new FsmFloat() { UseVariable = false };
            debugThis = new FsmBool { Value = false };
        }

        public override void OnEnter() {

            float val = barStart.Value;

            ((Slider)m_slider.Value).value = val;

            tweener = DOTween.To(() => val, x =>
            {
                val = x;
                ((Slider)m_slider.Value).value = val;
            }, barEnd.Value, duration.Value);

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
