/*
 * Wraps the target select button: it shows the selected or unselected sprite, toggles
 * interactability, and on press sends "OnTATTargetSelected" through the player car's hierarchy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Echo
{
    public class TATSelectButtonScript : MonoBehaviour
    {
        [SerializeField]
        private Sprite m_unselectedSprite = null;
        [SerializeField]
        private Sprite m_selectedSprite = null;

        public Sprite UnselectedSprite
        {
            get { return m_unselectedSprite; }
        }

        public Sprite SelectedSprite
        {
            get { return m_selectedSprite; }
        }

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

        /// <summary>
        /// Same effect as passing SelectedSprite or UnselectedSprite to SetSprite, chosen by the
        /// flag.
        /// </summary>
        public void SetSelected(bool selected)
        {
            Button button = GetComponent<Button>();
            button.image.sprite = selected ? m_selectedSprite : m_unselectedSprite;
        }

        /// <summary>
        /// DontRequireReceiver lets the press pass silently when no component on the car or its
        /// children handles the message; PlayerCar must be set in the service locator.
        /// </summary>
        public void OnPressed()
        {
            // Broadcast, as the receiving TATFireManager sits on a child of the car.
            EchoServiceLocator.singleton.PlayerCar.gameObject.BroadcastMessage("OnTATTargetSelected",
                SendMessageOptions.DontRequireReceiver);
        }           
    }
}
