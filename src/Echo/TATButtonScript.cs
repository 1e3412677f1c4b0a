/*
 * Wraps the activate button: it swaps the button's sprite and interactability on request and emits
 * "kDeactivateTAT" when pressed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Echo
{
    public class TATButtonScript : MonoBehaviour
    {
        [SerializeField]
        private Sprite m_activatedSprite = null;
        [SerializeField]
        private Sprite m_deactivatedSprite = null;

        /// <summary>
        /// Read by TATUIManager to pick which sprite to pass to SetSprite.
        /// </summary>
        public Sprite ActivatedSprite
        {
            get { return m_activatedSprite; }
        }

        public Sprite DeactivatedSprite
        {
            get { return m_deactivatedSprite; }
        }

        /// <summary>
        /// Looks up the Button on each call, so this script must share its GameObject with a
        /// Button.
        /// </summary>
        public void SetSprite(Sprite sprite)
        {
            Button button = GetComponent<Button>();
            button.image.sprite = sprite;
        }

        public void SetInteractable(bool interactable)
        {
            Button button = GetComponent<Button>();
            button.interactable = interactable;
        }

        public void OnPressed()
        {
            EchoSignalManager.Instance.EmitSignal("kDeactivateTAT");
        }
    }
}
