/*
 * Tutorial dialog for upgrading a weapon that guides the player through the right popup menu. On
 * show it emits ShowFTUEDialog, closes the title and left menus, and opens the right menu. It
 * displays the parameter's weapon in the same way as the new-weapon dialog and points a flow
 * pointer at the menu's first button. Pressing the right-menu button moves the pointer to the
 * third button and leaves only that button clickable. Pressing the weapons button closes the
 * dialog.
 */
using Echo;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

using Random = UnityEngine.Random;

using VelvaLia;

namespace Echo
{
	public class FTUEWeaponUpgradeDialog : UIDialogBase
	{
		[SerializeField]
		private Text WeaponNameText;

		[SerializeField]
		private RectTransform WeaponIconTargetTransform;
		
		public override void OnShow(object parameter)
		{
			base.OnShow(parameter);
			
			EchoSignalManager.Instance.EmitSignal("ShowFTUEDialog");

			UIManager.singleton.CloseDialog("TitleUI");
			UIManager.singleton.CloseDialog("PopupMenuLeft");
			
			// The result is cast so that the menu's Buttons array can serve as the pointer target
			// below.
			PopupMenuRightController popupMenuRight = UIManager.singleton.ShowDialog("PopupMenuRight", null, null) as PopupMenuRightController;
			
			WeaponManifest weapon = parameter as WeaponManifest;
			
			WeaponNameText.text = EchoServiceLocator.singleton.LocMgr.GetLocalizedString(weapon.Name);
			
			GameObject go = GameObject.Instantiate(weapon.Icon3D);
			
			go.transform.SetParent(WeaponIconTargetTransform);
			
			go.transform.localPosition = weapon.Icon3D.transform.localPosition;
			go.transform.localEulerAngles = weapon.Icon3D.transform.localEulerAngles;
			go.transform.localScale = weapon.Icon3D.transform.localScale;

			Transform selectedEffect = go.transform.Find("SelectedEffects");
			
			if (selectedEffect != null)
			{
				selectedEffect.gameObject.SetActive(true);
			}
			
			FTUEForceFlowPointer.PointerParameters pointerParameters = new FTUEForceFlowPointer.PointerParameters()
			{
				Offset = new Vector3(-110f,0f),
				Target = popupMenuRight.Buttons[0].transform as RectTransform,
				Rotation = new Vector3(0f,0f,-90f)
			};
			
			UIManager.singleton.ShowDialog("FTUEForceFlowPointer", pointerParameters, null);
		}
		
		protected override void OnUIButtonPressed(string buttonType, object parameter)
		{
			base.OnUIButtonPressed(buttonType, parameter);

			switch (buttonType)
			{
				case "Title_RightMenuButton":
					// Index 2 is the button the pointer moves to, and the only one left
					// interactable; the loop below disables every other button.
					int index = 2;
					
					PopupMenuRightController popupMenuRight = UIManager.singleton.ShowDialog("PopupMenuRight", null, null) as PopupMenuRightController;
					
					FTUEForceFlowPointer.PointerParameters pointerParameters = new FTUEForceFlowPointer.PointerParameters()
					{
						Offset = new Vector3(-110f,110f),
						Target = popupMenuRight.Buttons[index].transform as RectTransform,
						Rotation = new Vector3(0f,0f,-90f)
					};
					
					// The pointer dialog that is already shown is fetched and re-targeted instead
					// of being opened again.
					FTUEForceFlowPointer pointer = UIManager.singleton.GetChildDialog("FTUEForceFlowPointer",true) as FTUEForceFlowPointer;
					
					pointer.Setup(pointerParameters);
					
					for(int i = 0; i < popupMenuRight.Buttons.Length; i++)
					{
						popupMenuRight.Buttons[i].interactable = (i == index);
					}
				break;
				case "PopupMenuRight_WeaponsButton":
					OnClose();
				break;
			}
		}
	}
}
