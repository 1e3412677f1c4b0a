/*
 * Draws a debug page that edits the player's lives, labelled "Energy", through GameInfo, retrying
 * the GameInfo lookup on each draw until it is found.
 */
using UnityEngine;

namespace Echo
{
	public class DebugMenuEnergyPage : DebugMenuPage
	{
		private GameInfo m_gameInfo;

		protected DebugMenuEnergyPage() {}

		public DebugMenuEnergyPage(DebugMenu debugMenu, string name)
			: base(debugMenu, name)
		{
			Initialize();
			CustomOnGUI = CustomizedOnGUI;
		}

		private void Initialize()
		{
			m_gameInfo = EchoServiceLocator.singleton.GameInfo;
		}

		private void CustomizedOnGUI()
		{
			if(m_gameInfo == null)
			{
				GUILayout.Label("Game Info not found.");
				Initialize();
				return;
			}

			GUILayout.BeginHorizontal();
			GUILayout.Label("Energy", GUILayout.Width(100.0f));
			var lives = m_gameInfo.GetNumLives().ToString();
			lives = GUILayout.TextField(lives, GUILayout.Width(100.0f));
			int livesInt;
			// The field is refilled from GetNumLives on every draw, so only text that parses as an
			// integer is applied and anything else reverts.
			if(int.TryParse(lives, out livesInt))
			{
				m_gameInfo.SetLives(livesInt);
			}
			if(GUILayout.Button("Refill", GUILayout.Width(180.0f)))
			{
				m_gameInfo.RefillLives();
			}
			GUILayout.EndHorizontal();
		}
	}
}
