/*
 * Turns clicks on the attached Button into a "UIButtonPressed" signal that carries OnClickSignal
 * and a parameter chosen by ParameterType. Awake attaches the click listener and, when
 * DisableWhenParentAnimates is set, finds the nearest UIDialogBase above this object.
 * SendClickSignal then drops clicks while that dialog is opening, closing or animating from its
 * FSM.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using VelvaLia;

namespace VelvaLia
{
[RequireComponent(typeof(Button))]
public class SignalButton : MonoBehaviour {

	public enum SignalButtonParamType {None, String, Int, GameObject};
	public string OnClickSignal;
	public SignalButtonParamType ParameterType;
	public string StringParam;
	public int IntParam;
	public GameObject GameObjectParam;

	public bool DisableWhenParentAnimates = true;
	private UIDialogBase parent;

	protected void Awake()
	{
		Button button = GetComponent<Button>();

		// Removing before adding keeps SendClickSignal from being attached twice to the same
		// Button.
		button.onClick.RemoveListener(SendClickSignal);
		button.onClick.AddListener(SendClickSignal);

        // The parent is looked up only here, so with the flag off or no dialog above, parent stays
        // null and every click is sent.
        if (DisableWhenParentAnimates) { 
			// get parent
			parent = GetComponentInParent<UIDialogBase>();
		}
	}

	public void SendClickSignal()
	{
		if (DisableWhenParentAnimates && parent != null) { 
			if (parent.isClosing || parent.isOpening || parent.isAnimatingFromFSM)
			{
				return;
			}
		}

		object parameter = null;

		// Only the field that matches ParameterType is sent; None sends null.
		switch (ParameterType)
		{
		case SignalButtonParamType.String:
			parameter = StringParam;
			break;
		case SignalButtonParamType.Int:
			parameter = IntParam;
			break;
		case SignalButtonParamType.GameObject:
			parameter = GameObjectParam;
			break;
		default:
			parameter = null;
			break;
		}

		TaldevanSignalManager.Instance.EmitSignal<string, object>("UIButtonPressed", OnClickSignal, parameter);
	}
}
}
