/*
 * Draws a debug page of global runtime settings: screen orientation, an FPS overlay,
 * half-resolution rendering, a cap on frame delta time, whether the environment is drawn, and a
 * night/day level override. Each toggle is compared with a bool kept on the page, and the engine
 * or game setting is written only when that value changes, except the environment toggle, which
 * reads and sets the lane builder's active state on every draw. The constructor expects an
 * FPSDisplay on the debug menu's GameObject and starts it disabled.
 */
using UnityEngine;

namespace Echo
{
	public class DebugMenuGameConfigPage : DebugMenuPage
	{
		/// <summary>
		/// Starts true, but the screen orientation is only set once this toggle is changed.
		/// </summary>
		private bool m_isLandscape = true;
		private bool m_displayFPS = false;
		private bool m_renderHalfRes = false;

		public enum LevelTypeOverride
		{
			None,
			Night,
			Day
		}
		/// <summary>
		/// Starts at None, the enum's zero value; the GameInfo overrides are only written when one
		/// of the arrow buttons is clicked.
		/// </summary>
		private LevelTypeOverride m_levelTypeOverride;

		private bool m_debugMaxDeltaTime = false;

		private FPSDisplay m_fpsDisplay;

		protected DebugMenuGameConfigPage() {}

		public DebugMenuGameConfigPage(DebugMenu debugMenu, string name)
			: base(debugMenu, name)
		{
			CustomOnGUI = CustomizedOnGUI;

			m_fpsDisplay = debugMenu.gameObject.GetComponent<FPSDisplay>();
			m_fpsDisplay.enabled = m_displayFPS;
		}

		private void CustomizedOnGUI()
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label("Game Play Mode", GUILayout.Width(125.0f));

			var oldValue = m_isLandscape;
			var newValue = GUILayout.Toggle(m_isLandscape, "Landscape mode");
			if(newValue != oldValue)
			{
				m_isLandscape = newValue;
				if(m_isLandscape)
				{
					Screen.orientation = ScreenOrientation.Landscape;
				}
				else
				{
					Screen.orientation = ScreenOrientation.Portrait;
				}
			}
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			GUILayout.Label(string.Empty, GUILayout.Width(125.0f));

			oldValue = m_displayFPS;
			newValue = GUILayout.Toggle(m_displayFPS, "Display FPS");
			if(newValue != oldValue)
			{
				m_displayFPS = newValue;
				m_fpsDisplay.enabled = m_displayFPS;
			}
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			GUILayout.Label(string.Empty, GUILayout.Width(125.0f));

			oldValue = m_renderHalfRes;
			newValue = GUILayout.Toggle(m_renderHalfRes, "Render Half Res");
			if(newValue != oldValue)
			{
				m_renderHalfRes = newValue;
				// A divisor of 1 renders at full resolution, 2 at half.
				EchoServiceLocator.singleton.PerformanceManager.ResolutionDivisor = (!m_renderHalfRes ? 1 : 2);
			}
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			GUILayout.Label(string.Empty, GUILayout.Width(125.0f));

			oldValue = m_debugMaxDeltaTime;
			newValue = GUILayout.Toggle(m_debugMaxDeltaTime, "MaxDeltaTime = 1/60 for debug");
			if(newValue != oldValue)
			{
				m_debugMaxDeltaTime = newValue;
				// When on, a frame's delta time is capped at 1/60 s, about 0.0167 s; when off, the
				// cap is 0.1 s.
				Time.maximumDeltaTime = (!m_debugMaxDeltaTime ? 0.1f : 1.0f/60.0f);
			}
			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();

			var currentLaneBuilderState = EchoServiceLocator.singleton.LaneBuilder.isActiveAndEnabled;
			var newLaneBuilderState = GUILayout.Toggle(currentLaneBuilderState, "Draw Environment");
			EchoServiceLocator.singleton.LaneBuilder.gameObject.SetActive(newLaneBuilderState);

			GUILayout.EndHorizontal();

			GUILayout.BeginHorizontal();
			GUILayout.Label("Night/Day Override", GUILayout.Width(125.0f));
			if(GUILayout.Button("<<", GUILayout.Width(30.0f)))
			{
				// Decrementing None gives -1, below None, which wraps to Day; stepping back from
				// None goes to Day, then Night, then None.
				m_levelTypeOverride--;
				if(m_levelTypeOverride < LevelTypeOverride.None)
				{
					m_levelTypeOverride = LevelTypeOverride.Day;
				}

				// Selecting None clears both GameInfo overrides.
				if(m_levelTypeOverride == LevelTypeOverride.Day)
				{
					EchoServiceLocator.singleton.GameInfo.DayLevelOverride = true;
					EchoServiceLocator.singleton.GameInfo.NightLevelOverride = false;
				}
				else if(m_levelTypeOverride == LevelTypeOverride.Night)
				{
					EchoServiceLocator.singleton.GameInfo.NightLevelOverride = true;
					EchoServiceLocator.singleton.GameInfo.DayLevelOverride = false;
				}
				else
				{
					EchoServiceLocator.singleton.GameInfo.NightLevelOverride = false;
					EchoServiceLocator.singleton.GameInfo.DayLevelOverride = false;
				}
			}

			if(GUILayout.Button(">>", GUILayout.Width(30.0f)))
			{
				// Incrementing Day gives 3, past Day, which wraps to None.
				m_levelTypeOverride++;
				if(m_levelTypeOverride > LevelTypeOverride.Day)
				{
					m_levelTypeOverride = LevelTypeOverride.None;
				}

				if(m_levelTypeOverride == LevelTypeOverride.Day)
				{
					EchoServiceLocator.singleton.GameInfo.DayLevelOverride = true;
					EchoServiceLocator.singleton.GameInfo.NightLevelOverride = false;
				}
				else if(m_levelTypeOverride == LevelTypeOverride.Night)
				{
					EchoServiceLocator.singleton.GameInfo.NightLevelOverride = true;
					EchoServiceLocator.singleton.GameInfo.DayLevelOverride = false;
				}
				else
				{
					EchoServiceLocator.singleton.GameInfo.NightLevelOverride = false;
					EchoServiceLocator.singleton.GameInfo.DayLevelOverride = false;
				}
			}

			// The content color is saved and restored so that only this label is drawn in yellow.
			Color oldColor = GUI.contentColor;
			GUI.contentColor = Color.yellow;
			GUILayout.Label("     " + m_levelTypeOverride.ToString(), GUILayout.Width(125.0f));
			GUI.contentColor = oldColor;

			GUILayout.EndHorizontal();
		}

	}
}
