/*
 * Dialog announcing a new weapon. On show it emits ShowFTUEDialog, closes both side popup menus,
 * and displays the weapon passed as the parameter: its localized name and a copy of its 3D icon.
 */
using Echo;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

using Random = UnityEngine.Random;

using VelvaLia;

namespace Echo
{
	public class FTUENewWeaponDialog : UIDialogBase
	{
		[SerializeField]
		private Text WeaponNameText;

		[SerializeField]
		private RectTransform WeaponIconTargetTransform;
		
		public override void OnShow(object parameter)
		{
			base.OnShow(parameter);

            EchoSignalManager.Instance.EmitSignal("ShowFTUEDialog");

            UIManager.singleton.CloseDialog("PopupMenuLeft");
            UIManager.singleton.CloseDialog("PopupMenuRight");

			// The parameter is expected to be a WeaponManifest whose Name is passed to the
			// localizer and whose Icon3D is copied.
			WeaponManifest weapon = parameter as WeaponManifest;
			
			WeaponNameText.text = EchoServiceLocator.singleton.LocMgr.GetLocalizedString(weapon.Name);
			
			GameObject go = GameObject.Instantiate(weapon.Icon3D);
			
			go.transform.SetParent(WeaponIconTargetTransform);
			
			// After reparenting, the copy takes the template's own local values so it sits in the
			// icon slot as authored.
			go.transform.localPosition = weapon.Icon3D.transform.localPosition;
			go.transform.localEulerAngles = weapon.Icon3D.transform.localEulerAngles;
			go.transform.localScale = weapon.Icon3D.transform.localScale;

			Transform selectedEffect = go.transform.Find("SelectedEffects");
			
			if (selectedEffect != null)
			{
				selectedEffect.gameObject.SetActive(true);
			}
		}
	}
}
