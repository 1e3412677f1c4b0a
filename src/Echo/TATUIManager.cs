/*
 * Maps each TATState to the visibility and interactability of the activate, next and select
 * buttons and the two counters, and offers the individual setters that SetUIForState is built
 * from. Start puts the UI in READY; later changes come from whatever calls SetUIForState, and the
 * counter texts are set separately through SetAssignedText and SetRemainingText.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Echo
{
    public class TATUIManager : MonoBehaviour
    {
        [SerializeField]
        private TATButtonScript m_tatActivateButtonScript = null;
        [SerializeField]
        private TATNextButtonScript m_tatNextButtonScript = null;
        [SerializeField]
        private TATSelectButtonScript m_tatSelectButtonScript = null;
        [SerializeField]
        private Text m_tatAssignedText = null;
        [SerializeField]
        private Text m_tatRemainingText = null;

        /// <summary>
        /// Use this for initialization
        /// </summary>
        void Start()
        {
            SetUIForState(TATState.READY);
        }

        /// <summary>
        /// Only the controls named in a branch change; everything else keeps its previous state,
        /// and a state with no branch changes nothing.
        /// </summary>
        public void SetUIForState(TATState state)
        {
            // DEAD hides every control, including the activate button.
            if (state == TATState.DEAD)
            {
                SetActivateButtonActive(false);
                SetNextButtonActive(false);
                SetSelectButtonActive(false);
                SetAssignedTextActive(false);
                SetRemainingTextActive(false);
            }
            else if (state == TATState.READY)
            {
                // READY shows only the activate button, clickable; its sprite is left as last set,
                // so the deactivated sprite from BLEND_OUT carries into READY.
                SetActivateButtonActive(true);
                SetActivateButtonInteractable(true);
                SetNextButtonActive(false);
                SetSelectButtonActive(false);
                SetAssignedTextActive(false);
                SetRemainingTextActive(false);
            }
            else if (state == TATState.BLEND_IN)
            {
                // BLEND_IN only locks the activate button; the other controls stay as they were.
                SetActivateButtonInteractable(false);
            }
            else if (state == TATState.BLEND_BETWEEN)
            {
                // BLEND_BETWEEN leaves the next button's visibility alone but makes it
                // unclickable, while hiding the select button and counters.
                SetActivateButtonInteractable(false);
                SetNextButtonInteractable(false);
                SetSelectButtonActive(false);
                SetAssignedTextActive(false);
                SetRemainingTextActive(false);
            }
            else if (state == TATState.BLEND_OUT)
            {
                // BLEND_OUT clears the select button to its unselected sprite before hiding it, so
                // it reappears unselected in the next INTERACT.
                SetActivateSpriteDeactivated();
                SetActivateButtonInteractable(false);
                SetNextButtonActive(false);
                SetSelectButtonSelected(false);
                SetSelectButtonActive(false);
                SetAssignedTextActive(false);
                SetRemainingTextActive(false);
            }
            else if (state == TATState.INTERACT)
            {
                // INTERACT is the only state that shows the next and select buttons and both
                // counters, and it switches the activate button to its activated sprite.
                SetActivateSpriteActivated();
                SetActivateButtonActive(true);
                SetActivateButtonInteractable(true);
                SetNextButtonActive(true);
                SetNextButtonInteractable(true);
                SetSelectButtonActive(true);
                SetAssignedTextActive(true);
                SetRemainingTextActive(true);
            }
        }

        /// <summary>
        /// SetActive hides the whole button object, while the Interactable setters keep it visible
        /// but unclickable.
        /// </summary>
        public void SetActivateButtonActive(bool active)
        {
            m_tatActivateButtonScript.gameObject.SetActive(active);
        }

        public void SetActivateButtonInteractable(bool onoff)
        {
            m_tatActivateButtonScript.SetInteractable(onoff);
        }

        public void SetActivateSpriteActivated()
        {
            m_tatActivateButtonScript.SetSprite(m_tatActivateButtonScript.ActivatedSprite);
        }

        public void SetActivateSpriteDeactivated()
        {
            m_tatActivateButtonScript.SetSprite(m_tatActivateButtonScript.DeactivatedSprite);
        }

        public void SetNextButtonActive(bool active)
        {
            m_tatNextButtonScript.gameObject.SetActive(active);
        }

        public void SetNextButtonInteractable(bool onoff)
        {
            m_tatNextButtonScript.SetInteractable(onoff);
        }

        public void SetSelectButtonActive(bool active)
        {
            m_tatSelectButtonScript.gameObject.SetActive(active);
        }

        public void SetSelectButtonInteractable(bool onoff)
        {
            m_tatSelectButtonScript.SetInteractable(onoff);
        }

        public void SetSelectButtonSelected(bool selected)
        {
            m_tatSelectButtonScript.SetSelected(selected);
        }

        public void SetSelectSpriteSelected()
        {
            m_tatSelectButtonScript.SetSprite(m_tatSelectButtonScript.SelectedSprite);
        }

        public void SetSelectSpriteUnselected()
        {
            m_tatSelectButtonScript.SetSprite(m_tatSelectButtonScript.UnselectedSprite);
        }

        public void SetAssignedText(int count)
        {
            // A count of 3 shows as "x3"; SetRemainingText below shows the bare number.
            m_tatAssignedText.text = "x" + count.ToString();
        }

        public void SetAssignedTextActive(bool active)
        {
            m_tatAssignedText.gameObject.SetActive(active);
        }

        public void SetRemainingText(int count)
        {
            m_tatRemainingText.text = count.ToString();
        }

        public void SetRemainingTextActive(bool active)
        {
            m_tatRemainingText.gameObject.SetActive(active);
        }
    }
}
