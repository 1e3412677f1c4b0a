using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using VelvaLia;
using VelvaLia.Util.Impl;

namespace VelvaLia
{
/// <summary>
/// Runs in the editor as well, so Awake can parent a newly placed dialog through UIManager.
/// </summary>
[ExecuteInEditMode]
public abstract class UIDialogBase : MonoBehaviour
{
	private Animator myAnimator;

	#region Transitional properties
	[HideInInspector] public bool isAnimatingFromFSM;
	private IEnumerator showCoroutine;
	private IEnumerator closeCoroutine;
	private Sequence showTween;
	private Sequence closeTween;
	#endregion

	public enum ScrimBehaviour
	{
		Show,
		Close,
		Ignore
	}

	public bool trackTransition
	{
		get;
		set;
	}

	protected virtual void Awake()
	{
	    // Runs in edit mode too, so the flags start cleared there as well.
	    this.trackTransition = true;
	    this.isOpening = false;
	    this.isClosing = false;

	    if (!Application.isPlaying)
	    {
	        if (transform.parent == null)
	        {
	            UIManager uiManager = FindObjectOfType<UIManager>();

	            if (uiManager != null)
	            {
	                uiManager.ParentAndPositionDialog(this, null);
	            }
	        }
	    }
	    else
	    {
            // Get the reference to the animator
	        myAnimator = GetComponent<Animator>();
	    }
	}

    public bool isOpening { get; private set; }

    public bool isClosing { get; private set; }

    public virtual void OnShow(object parameter = null)
    {
        // A second show while one is already running is ignored. A show during a close cancels the
        // close first.
        if (this.isOpening)
        {
            return;
        }

        if (this.isClosing)
        {
            // we are closing, so cancel the action
            CancelClose();
        }

        this.isOpening = true;
        showTween = null;

        // we need to know the maximum duration of both the animation AND the tween, and use the higher of the two values
        float animationSeconds = StartAnimationTrigger(BaseSettings.OpenAnimationTrigger);

        showCoroutine = OnShowCoroutine(animationSeconds);
        StartCoroutine(showCoroutine);

        StartScrimBehaviour(BaseSettings.OpenScrimBehaviour);
        StartClip(BaseSettings.OpenClipName);

        // subscribe to UIButtonPressed
        TaldevanSignalManager.Instance.SubscribeToSignal<string, object>("UIButtonPressed", OnUIButtonPressed);
    }

    private IEnumerator OnShowCoroutine(float animationSeconds) 
    {
        // A CanvasGroup component is required when there are open tweens.
        if (BaseSettings.OpenTweens.Count > 0)
        {
            // cache off the alpha value, and make it 0
            CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
            // Hidden for one frame so the first frame does not draw at full size before the scale
            // and fade start values are applied.
            canvasGroup.alpha = 0.0f;

            // wait a frame so all elements are actually updated to be visible=false
            yield return null;

            // turn the original value back on
            canvasGroup.alpha = 1.0f;
        }

        // we need to call this in a coroutine because StartShowTweenSequence() toggles scale to 0 before we get a chance to call StartClip
        float showTweenDuration = StartShowTweenSequence();
        animationSeconds = Mathf.Max(animationSeconds, showTweenDuration);

        if (animationSeconds > 0)
        {
            yield return new WaitForSeconds(animationSeconds);
        }

        // we're done
        this.isOpening = false;
        showTween = null;
        showCoroutine = null;
    }

    private float StartShowTweenSequence() {

        float duration = 0.0f;
        
        if (BaseSettings.OpenTweens.Count > 0)
        {
            // The sequence is already playing before the values below are forced. This lets "from"
            // tweens start from their from-value in the first visible frame.
            showTween = StartTweenSequence(BaseSettings.OpenTweens, ref duration);

            // immediately toggle any from tweens
            foreach (var tween in BaseSettings.OpenTweens)
            {
                if (tween.animationType == DG.Tweening.Core.DOTweenAnimationType.Scale && tween.isFrom)
                {
                        // optionalBool0 chooses a uniform scale taken from endValueFloat over the
                        // vector endValueV3.
                        this.transform.localScale = (!tween.optionalBool0) ? tween.endValueV3 : new Vector3(tween.endValueFloat, tween.endValueFloat, tween.endValueFloat);
                }

                if (tween.animationType == DG.Tweening.Core.DOTweenAnimationType.Fade && tween.isFrom)
                {
                    // Each case needs a matching component on this object, or the lookup returns
                    // null.
                    switch (tween.targetType)
                    {
                        case DG.Tweening.Core.TargetType.SpriteRenderer:
                        {
                            SpriteRenderer spriteRenderer = this.GetComponent<SpriteRenderer>();
                            spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, tween.endValueFloat);
                        }
                        break;
                        case DG.Tweening.Core.TargetType.Renderer:
                        {
                                Renderer renderer = this.GetComponent<Renderer>();
                            renderer.material.color = new Color(renderer.material.color.r, renderer.material.color.g, renderer.material.color.b, tween.endValueFloat);
                        }
                            break;
                       
                        case DG.Tweening.Core.TargetType.Image:
                        
                        {
                             UnityEngine.UI.Image image = this.GetComponent<UnityEngine.UI.Image>();
                            image.color = new Color(image.color.r, image.color.g, image.color.b, tween.endValueFloat);
                        }
                            break;
                        case DG.Tweening.Core.TargetType.Text:
                            {
                                UnityEngine.UI.Text text = this.GetComponent<UnityEngine.UI.Text>();
                                text.color = new Color(text.color.r, text.color.g, text.color.b, tween.endValueFloat);
                            }
                            break;
                        case DG.Tweening.Core.TargetType.Light:
                            {
                                Light light = this.GetComponent<Light>();
                                light.color = new Color(light.color.r, light.color.g, light.color.b, tween.endValueFloat);
                            }
                            break;
                        case DG.Tweening.Core.TargetType.CanvasGroup:
                        {
                            CanvasGroup canvasGroup = this.GetComponent<CanvasGroup>();
                            canvasGroup.alpha = tween.endValueFloat;
                        }
                            break;
                    }
                }
            }
        }
        else
        {
            showTween = null;
        }

        return duration;
    }

    private void CancelShow()
    {
        if (showCoroutine != null)
        {
            StopCoroutine(showCoroutine);
        }

        showCoroutine = null;
        
        // we're not opening anymore
        this.isOpening = false;

        if (showTween != null)
        {
            // Stop the tween and rely on the completion event
            showTween.Complete(false);
        }

        // cleanup
        showTween = null;
        isAnimatingFromFSM = false;
    }

    public virtual void OnClose()
    {
        if (this.isClosing)
        {
            return;
        }

        // Opening is cancelled first, so the close animation starts from the end pose of the show
        // tween.
        if (this.isOpening)
        {
            // we are opening, so cancel the action
            CancelShow();
        }

        this.isClosing = true;
        closeTween = null;

        // we need to know the maximum duration of both the animation AND the tween, and use the higher of the two values
        float animationSeconds = StartAnimationTrigger(BaseSettings.CloseAnimationTrigger);

        float closeTweenDuration = StartCloseTweenSequence();

        closeCoroutine = OnCloseCoroutine(Mathf.Max(animationSeconds, closeTweenDuration));
        StartCoroutine(closeCoroutine);

        StartScrimBehaviour(BaseSettings.CloseScrimBehaviour);
        StartClip(BaseSettings.CloseClipName);

        // unsusbcribe to UIButtonPressed
        TaldevanSignalManager.Instance.UnsubscribeToSignal<string, object>("UIButtonPressed", OnUIButtonPressed);
    }

    private IEnumerator OnCloseCoroutine(float animationSeconds) 
    {
        if (animationSeconds > 0)
        {
            yield return new WaitForSeconds(animationSeconds);
        }

        // we're done
        this.isClosing = false;
        closeTween = null;

        // Kept-alive dialogs are only deactivated and can be shown again. Any other dialog is
        // destroyed.
        if (BaseSettings.KeepAliveAfterClosed)
        {
            DisableDialog();
        } 
        else
        {
            DestroyDialog();
        }

        closeCoroutine = null;
    }

    private float StartCloseTweenSequence()
    {
        float duration = 0.0f;

        if (BaseSettings.CloseTweens.Count > 0)
        {
            closeTween = StartTweenSequence(BaseSettings.CloseTweens, ref duration);
        }
        else
        {
            closeTween = null;
        }

        return duration;
    }

    private void CancelClose()
    {
        if (closeCoroutine != null)
        {
            StopCoroutine(closeCoroutine);
        }

        closeCoroutine = null;

        // we're not closing anymore
        this.isClosing = false;

        if (closeTween != null)
        {
            // Complete the tween
            closeTween.Complete(false);
        }

        // cleanup
        closeTween = null;
        isAnimatingFromFSM = false;
    }

    private void DestroyDialog()
    {
        // The delay of 0 removes the object right away.
        TALDEVANGameObject.Exterminate(this.gameObject, 0);
    }

    private void DisableDialog()
    {
        gameObject.SetActive(false);
    }

    #region Virtual Methods
	protected virtual void OnUIButtonPressed(string buttonType, object parameter)
    {
    }
    #endregion

    #region Private Methods
    [Serializable]
    public class UIDialogSettings{
        public bool IsUnique = true;
        public bool IsPreloaded;
        public bool KeepAliveAfterClosed;
        public string OpenAnimationTrigger;
        public string CloseAnimationTrigger;
        public List<DG.Tweening.DOTweenAnimation> OpenTweens = new List<DOTweenAnimation>();
        public List<DG.Tweening.DOTweenAnimation> CloseTweens = new List<DOTweenAnimation>();
        public ScrimBehaviour OpenScrimBehaviour = ScrimBehaviour.Ignore;
        public ScrimBehaviour CloseScrimBehaviour = ScrimBehaviour.Ignore;
        public string OpenClipName;
        public string CloseClipName;
    }

	public UIDialogSettings BaseSettings = new UIDialogSettings();

	private void StartScrimBehaviour(ScrimBehaviour scrimBehaviour)
    {
        switch (scrimBehaviour)
        {
            case ScrimBehaviour.Show:
            {
                // Ignore leaves the scrim as it is.
                UIManager.singleton.ShowScrim();
            }
                break;

            case ScrimBehaviour.Close:
            {
                UIManager.singleton.CloseScrim();
            }
                break;
        }
    }

    private void StartClip(string clipName)
    {
        if (!string.IsNullOrEmpty(clipName))
        {
            // this needs to fire to play a clip specific to this dialog
            TaldevanSignalManager.Instance.EmitSignal<string>("PlayAudioClip", clipName);
        }
    }

    private float StartAnimationTrigger(string animationTrigger)
    {
        float duration = 0.0f;

        if (!string.IsNullOrEmpty(animationTrigger) && myAnimator != null)
        {
            myAnimator.SetTrigger(animationTrigger);
            // The trigger takes effect at the animator's next update, so that update is run now.
            myAnimator.Update(0f);

            // we need to eventually return the animation time, of the state the trigger leads to
            duration = (myAnimator.IsInTransition(0) ? myAnimator.GetNextAnimatorStateInfo(0) : myAnimator.GetCurrentAnimatorStateInfo(0)).length;
        }

        return duration;
    }

    public void OnFSMComplete()
    {
        isAnimatingFromFSM = false;
    }

    private Sequence StartTweenSequence(List<DOTweenAnimation> tweenAnimations, ref float duration) {
        Sequence sequence = DOTween.Sequence();
		// Unscaled time keeps dialogs animating while Time.timeScale is 0.
		sequence.SetUpdate(true); // needs to be on unscaled time
		
        for (int i = 0; i < tweenAnimations.Count; i++)
        {
            var tweenAnimation = tweenAnimations[i];

            // tweenAnimation.duration doesn't seem to incorporate the delay into the total duration, so we hack it in here
            duration = Mathf.Max(duration, tweenAnimation.duration + tweenAnimation.delay);

            if (tweenAnimation.tween == null || !tweenAnimation.tween.IsActive()) {
                // Tweens are created lazily. A tween killed with an earlier sequence is created
                // anew, as a sequence takes no killed tween.
                tweenAnimation.CreateTween();
            }

            sequence.Insert(0, tweenAnimation.tween);
        }

        sequence.Play();

		return sequence;
    }
    #endregion
}
}
