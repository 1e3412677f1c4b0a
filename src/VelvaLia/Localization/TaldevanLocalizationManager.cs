/*
 * Logs at startup and reports the device's system language as its enum name, such as "English".
 */
using UnityEngine;

namespace VelvaLia.Localization
{
	public class TaldevanLocalizationManager : MonoBehaviour
	{
		protected virtual void Start ()
		{
			Debug.Log("Localization system says device current language is set to: " + CurrentLanguage);
		}

		public string CurrentLanguage
		{
			get
			{
				return Application.systemLanguage.ToString();
			}
		}
	}
}
