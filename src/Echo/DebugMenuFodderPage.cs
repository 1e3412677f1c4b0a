/*
 * Draws a debug page for the endless fodder spawner, with an on/off toggle and text fields for
 * spawn spread and spawn range. The spawner is fetched from the service locator in the constructor
 * and again on each draw while it is missing.
 */
using UnityEngine;

namespace Echo
{
	public class DebugMenuFodderPage : DebugMenuPage
	{
		Vector2 m_scrollPosition = Vector2.zero;
		private EndlessFodderSpawner m_fodderSpawner;

		protected DebugMenuFodderPage() {}

		public DebugMenuFodderPage(DebugMenu debugMenu, string name)
			: base(debugMenu, name)
		{
			CustomOnGUI = CustomizedOnGUI;

			m_fodderSpawner = EchoServiceLocator.singleton.FodderSpawner;
		}

		private void CustomizedOnGUI()
		{
			if(m_fodderSpawner == null)
			{
				GUILayout.Label("Fodder Spawner not found.");
				m_fodderSpawner = EchoServiceLocator.singleton.FodderSpawner;
				return;
			}

			m_scrollPosition = GUILayout.BeginScrollView(m_scrollPosition);

			m_fodderSpawner.SpawnFodder = GUILayout.Toggle(m_fodderSpawner.SpawnFodder, "Spawn Fodder");

			GUILayout.BeginHorizontal();
			GUILayout.Label("Spawn Spread", GUILayout.Width(125.0f));
			// Each field is refilled from the spawner's current value on every draw and only a
			// successful parse is written, so text that does not parse reverts on the next frame.
			string spawnSpreadString = m_fodderSpawner.FodderSpread.ToString();
			spawnSpreadString = GUILayout.TextField(spawnSpreadString);
			float spawnSpread;
			if(float.TryParse(spawnSpreadString, out spawnSpread))
			{
				m_fodderSpawner.FodderSpread = spawnSpread;
			}
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			GUILayout.Label("Spawn Range", GUILayout.Width(125.0f));
			string spawnRangeString = m_fodderSpawner.SpawnRange.ToString();
			spawnRangeString = GUILayout.TextField(spawnRangeString);
			float spawnRange;
			if(float.TryParse(spawnRangeString, out spawnRange))
			{
				m_fodderSpawner.SpawnRange = spawnRange;
			}
			GUILayout.EndHorizontal();

			GUILayout.EndScrollView();
		}
	}
}
