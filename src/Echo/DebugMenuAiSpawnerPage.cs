/*
 * Debug page that switches the AI spawner object on or off and steps through spawn override types,
 * writing each choice to the spawner's m_SpawnOverride. The spawner comes from the service locator
 * at construction, and while it is missing, each draw shows a notice and looks again.
 */
using UnityEngine;
using Echo;

namespace Echo
{
	public class DebugMenuAiSpawnerPage : DebugMenuPage 
	{
		private AiChaserSpawnerScript m_aiSpawner = null;
		private Vector2 m_scrollPosition = Vector2.zero;
		private bool m_spawnerEnabled = true;
		/// <summary>
		/// Starts at BossJet, but no override reaches the spawner until one of the arrow buttons is
		/// pressed.
		/// </summary>
		private AiChaserSpawnerScript.AiType m_aiType = AiChaserSpawnerScript.AiType.BossJet;

		protected DebugMenuAiSpawnerPage() { }
		
		public DebugMenuAiSpawnerPage(DebugMenu debugMenu, string name) : base(debugMenu, name)
		{
			this.CustomOnGUI = CustomizedOnGUI;
			this.m_aiSpawner = EchoServiceLocator.singleton.AiSpawner;
		}

		private void CustomizedOnGUI()
		{
			if(this.m_aiSpawner == null)
			{
				GUILayout.Label("AI Spawner not found.");
				this.m_aiSpawner = EchoServiceLocator.singleton.AiSpawner;
				return;
			}

			this.m_scrollPosition = GUILayout.BeginScrollView(m_scrollPosition);

			GUILayout.BeginHorizontal();
			this.m_spawnerEnabled = GUILayout.Toggle(m_spawnerEnabled, "Spawn AI");
			// This is applied on every draw, so while the page is shown it sets the spawner's
			// active state regardless of other changes.
			this.m_aiSpawner.gameObject.SetActive(m_spawnerEnabled);
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			GUILayout.Label("Spawn Override", GUILayout.Width(125));
			// Captured before the buttons, so the label shows the type from before this pass's
			// press, and the new one appears on the next GUI pass.
			AiChaserSpawnerScript.AiType value = m_aiType;

			if(GUILayout.Button("<<", GUILayout.Width(30)))
			{
				this.m_aiType--;

				// Wraps from the first value to BossJet, the last type.
				if((int)m_aiType < 0)
				{
					m_aiType = AiChaserSpawnerScript.AiType.BossJet;
				}

				EchoServiceLocator.singleton.AiSpawner.m_SpawnOverride = m_aiType;
			}

			if(GUILayout.Button(">>", GUILayout.Width(30)))
			{
				this.m_aiType++;

				// Wraps past BossJet to MaxTypes, which means no override.
				if((int)m_aiType > (int)AiChaserSpawnerScript.AiType.BossJet)
				{
					m_aiType = AiChaserSpawnerScript.AiType.MaxTypes;
				}

				EchoServiceLocator.singleton.AiSpawner.m_SpawnOverride = m_aiType;
			}

			Color prevColor = GUI.contentColor;
			GUI.contentColor = Color.yellow;
			GUILayout.Label("     " + value.ToString(), GUILayout.Width(125));
			GUI.contentColor = prevColor;
			GUILayout.EndHorizontal();

			GUILayout.EndScrollView();
		}
	}
}
