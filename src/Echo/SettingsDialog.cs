using UnityEngine;
using UnityEngine.UI;

using VelvaLia;

namespace Echo
{
	/// <summary>
	/// Music and sound-effect volume sliders, starting at the volumes the sound manager holds and
	/// sending each change to it.
	/// </summary>
	public class SettingsDialog : UIDialogBase
	{
		[SerializeField] private Slider MusicSlider = null;
		[SerializeField] private Slider SFXSlider = null;

		public override void OnShow(object parameter)
		{
			base.OnShow(parameter);

			MusicSlider.value = EchoServiceLocator.singleton.SoundManager.MusicVolume;
			SFXSlider.value = EchoServiceLocator.singleton.SoundManager.SFXVolume;
		}

		public void OnMusicSliderChange(float volume)
		{
			EchoSignalManager.Instance.EmitSignal<float>("MusicSettingChange", volume);
		}

		public void OnSFXSliderChange(float volume)
		{
			EchoSignalManager.Instance.EmitSignal<float>("SFXSettingChange", volume);
		}
	}
}
