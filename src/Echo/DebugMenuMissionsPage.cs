/*
 * Draws a debug page listing the mission manager's active mission slots, each shown as its index
 * and mission id, with a Complete button while the mission is incomplete. Empty slots get a
 * placeholder label. The first empty slot becomes the target for a list of buttons, one per
 * manifest prefab, that add that prefab as a mission in that slot. Drawing waits for GameInfo, and
 * the page looks it up again each frame until it is found.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Echo
{
public class DebugMenuMissionsPage : DebugMenuPage
{
	private const float kButtonSelectLabelWidth = 180.0f;


	GameInfo							m_gameInfo;
	MissionManager						m_missionManager;
	Vector2 							m_scrollPosition 			= Vector2.zero;

	protected DebugMenuMissionsPage() {}

	public DebugMenuMissionsPage( DebugMenu debugMenu,					// ctor
															  string name )	
		: base( debugMenu, name )
		{
		//------------------------
		Initialize();
		// Routes the base page's OnGUI to this method: the base class draws its navigation row,
		// then calls this and skips its own item columns.
		CustomOnGUI = CustomizedOnGUI;
		}


	// Initialize
	//
	private void Initialize()
		{
		m_gameInfo = EchoServiceLocator.singleton.GameInfo;
		m_missionManager = EchoServiceLocator.singleton.MissionManager;
		}


	// CustomizedOnGUI
	//
	void CustomizedOnGUI()
		{
		// Only GameInfo gates drawing, even though the page works through the mission manager.
		// Each frame without it shows the message and retries both lookups.
		if (m_gameInfo == null)
			{
			GUILayout.Label( "Game Info not found." );
			Initialize();
			return;
			}
				
		m_scrollPosition = GUILayout.BeginScrollView( m_scrollPosition );

		// The list comes fresh from the locator each frame, not from the cached m_missionManager
		// field.
		List<MissionManifest> activeMissions = EchoServiceLocator.singleton.MissionManager.GetActiveManifests();
		GUILayout.Label( "Missions" );
		// -1 means no empty slot has been seen yet, and the loop keeps the lowest empty index. For
		// example, slots [A, null, null] give 1.
		int firstNullMission = -1;
		for ( int l_iMission = 0; l_iMission < activeMissions.Count; ++l_iMission )
			{
			GUILayout.BeginHorizontal( );

			MissionManifest mission = activeMissions[l_iMission];
			if(mission == null)
				{
				GUILayout.Label( ""+l_iMission + ": W2E");
				if(firstNullMission<0)
					{
					firstNullMission = l_iMission;
					}
				}
			else
				{
				GUILayout.Label( ""+l_iMission + ": " + activeMissions[l_iMission].MissionId);
				if(activeMissions[l_iMission].CurrentState == MissionManifest.MissionState.Incomplete)
					{
					// GUILayout.Button returns true only on the frame of the click, so each click
					// calls CompleteAllConditions once.
					if(GUILayout.Button( "Complete"))
						{
						activeMissions[l_iMission].CompleteAllConditions();
						}
					}
				else if(activeMissions[l_iMission].CurrentState == MissionManifest.MissionState.Complete)
					{
					GUILayout.Label( " - Complete");
					}
				}

			GUILayout.EndHorizontal( );
			}

		//Give an option to add missions if we still have a null mission slot!
		if(firstNullMission >= 0)
			{
			GUILayout.Space(10.0f);
			GUILayout.Label( "Activate Mission:"); 
			MissionManifest[] missionPrefabs = m_missionManager.GetManifestPrefabs();
			for(int i = 0; i < missionPrefabs.Length; i++)
				{
				if(GUILayout.Button( missionPrefabs[i].MissionId))
					{
					m_missionManager.AddMission(missionPrefabs[i], firstNullMission);	
					}
				}
			}

		GUILayout.EndScrollView();
		}
	}

}
