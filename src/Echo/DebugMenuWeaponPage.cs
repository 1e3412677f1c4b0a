/*
 * Debug page listing every weapon from the inventory manager, with its current level from GameInfo
 * in an editable field. A typed value that differs and parses as an integer is written back
 * through SetWeaponLevel in the same frame.
 */
using UnityEngine;


namespace Echo
{
public class DebugMenuWeaponPage : DebugMenuPage
	{
	private const float kButtonSelectLabelWidth = 180.0f;


	InventoryManager 					m_inventoryManager;
	GameInfo							m_gameInfo;
	Vector2 							m_scrollPosition 			= Vector2.zero;

	protected DebugMenuWeaponPage() {}

	public DebugMenuWeaponPage( DebugMenu debugMenu,					// ctor
															  string name )	
		: base( debugMenu, name )
		{
		//------------------------
		Initialize();
		CustomOnGUI = CustomizedOnGUI;
		}


	// Initialize
	//
	private void Initialize()
		{
		//-------------------
		m_inventoryManager = EchoServiceLocator.singleton.InventoryManager;
		m_gameInfo = EchoServiceLocator.singleton.GameInfo;
		}


	// CustomizedOnGUI
	//
	void CustomizedOnGUI()
		{
		// Drawing waits only on the inventory manager and retries the lookup each frame. GameInfo
		// is fetched in the same Initialize call.
		if (m_inventoryManager == null)
			{
			GUILayout.Label( "Inventory Manager not found." );
			Initialize();
			return;
			}

		m_scrollPosition = GUILayout.BeginScrollView( m_scrollPosition );

		for(int i = 0; i < m_inventoryManager.GetWeaponCount(); i++)
			{
			WeaponManifest weapon = m_inventoryManager.GetWeaponManifest(i);
			
			GUILayout.Label( "Weapon: " + weapon.Name );

			string currentWeaponLevel = m_gameInfo.GetWeaponLevel(weapon.Id).ToString();
			GUILayout.BeginHorizontal();
			GUILayout.Label("Current Level ", GUILayout.Width(100f));
			string newWeaponLevel = GUILayout.TextField(currentWeaponLevel, GUILayout.Width(100f));
			GUILayout.EndHorizontal();
			
			int newWeaponLvlNo;
			// Text that does not parse, such as an empty field while retyping, is ignored, and the
			// field shows the stored level again next frame. For example, typing "a" after "3"
			// leaves level 3.
			if (newWeaponLevel != currentWeaponLevel && int.TryParse(newWeaponLevel, out newWeaponLvlNo))
				{
				m_gameInfo.SetWeaponLevel(weapon.Id, newWeaponLvlNo);
				}
			}
			
		GUILayout.EndScrollView();
		}
	}

}
