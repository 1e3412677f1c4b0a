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
            // Broadcast, as the receiving TATFireManager sits on a child of the car.
            EchoServiceLocator.singleton.PlayerCar.gameObject.BroadcastMessage("OnTATNextButtonPressed",
                SendMessageOptions.DontRequireReceiver);
        }
    }
}
