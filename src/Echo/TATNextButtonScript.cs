using UnityEngine;
using UnityEngine.UI;

namespace Echo
{
    public class TATNextButtonScript : MonoBehaviour
    {
        public void SetInteractable(bool interactable)
        {
            Button button = GetComponent<Button>();
            button.interactable = interactable;
        }

        public void OnPressed()
        {
            // Without a receiver on the car the press does nothing, because the receiver is not
            // required.
            EchoServiceLocator.singleton.PlayerCar.gameObject.SendMessage("OnTATNextButtonPressed",
                SendMessageOptions.DontRequireReceiver);
        }
    }
}
