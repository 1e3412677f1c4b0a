/*
 * Emits a "SetStateTrigger" signal carrying "End Game" when Quit is called.
 */
using UnityEngine;

public class QuitButtonPressed : MonoBehaviour
{
	void Start()
	{
		
	}
	public void Quit()
	{
		Echo.EchoSignalManager.Instance.EmitSignal("SetStateTrigger", "End Game");
	}




}
