/*
 * Debug page with one button that calls ResetFTUE on the service locator's FTUEManager.
 */
using UnityEngine;
using Echo;

namespace Echo
{
	public class DebugMenuBlobPage : DebugMenuPage 
	{
		private const float kButtonSelectLabelWidth = 180f;

		private GameInfo m_gameInfo = null;
		private Vector2 m_scrollPosition = Vector2.zero;

		protected DebugMenuBlobPage() { }
		
		public DebugMenuBlobPage(DebugMenu debugMenu, string name) : base(debugMenu, name)
		{
			Initialize();
			this.CustomOnGUI = CustomizedOnGUI;

		}

		private void Initialize()
		{
			this.m_gameInfo = EchoServiceLocator.singleton.GameInfo;
		}

		private void CustomizedOnGUI()
		{
			// GameInfo only gates the page: while it is missing, each draw shows a notice and asks
			// the locator again instead of drawing the button.
			if(this.m_gameInfo == null)
			{
				GUILayout.Label("Game Info not found.");
				Initialize();
				return;
			}
			m_scrollPosition = GUILayout.BeginScrollView(m_scrollPosition);

			if(GUILayout.Button("Reset FTUE"))
			{
				EchoServiceLocator.singleton.FTUEManager.ResetFTUE();
			}

			GUILayout.EndScrollView();
		}

	}
}
