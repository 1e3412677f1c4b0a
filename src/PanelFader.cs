/*
 * Fades a panel's CanvasGroup in or out with DOTween, adding the group in Awake if it is missing.
 * Each tween carries the object's instance ID, so starting a fade kills the one before it. A
 * fade-out that gets killed never deactivates the object.
 */
using DG.Tweening;
using UnityEngine;

public class PanelFader : MonoBehaviour 
{
    private CanvasGroup m_canvasGrp;

    void Awake()
    {
        m_canvasGrp = gameObject.GetComponent<CanvasGroup>();
        if(m_canvasGrp == null)
        {
            m_canvasGrp = gameObject.AddComponent<CanvasGroup>();
        }
    }

    public void HideInstantly()
    {
        // Sets alpha only; any running fade and the active state stay as they are.
        m_canvasGrp.alpha = 0.0f;
    }

    public void FadeIn(float _fadeTime)
    {
        KillTweens();
        gameObject.SetActive(true);
        m_canvasGrp.DOFade(1.0f, _fadeTime).SetId(gameObject.GetInstanceID());
    }

    public void FadeOut(float _fadeTime)
    {
        KillTweens();
        m_canvasGrp.DOFade(0.0f, _fadeTime).OnComplete(FadeOutDone).SetId(gameObject.GetInstanceID());
    }

    private void FadeOutDone()
    {
        gameObject.SetActive(false);
    }

    void KillTweens()
    {
        DOTween.Kill(gameObject.GetInstanceID());
    }
}
