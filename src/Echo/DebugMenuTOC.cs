/*
 * Table-of-contents item that draws one button per menu page except the first, two per row, inside
 * a fixed scroll area. Clicking a button passes that page's index in the full page list to
 * ChangeSheet.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Echo
{
public class DebugMenuTOC : DebugMenuItem
	{
	private const int		kColumnCount = 2;

	DebugMenu				m_debugMenu;
	Vector2					m_scroll;

	
	// ctor
	//
	public DebugMenuTOC( DebugMenu debugMenu )
		{
		m_debugMenu = debugMenu;
		}


	// OnGUI
	//
	public override void OnGUI()
		{
		int columnCount = 0;

		GUILayout.Space(10);

		Rect visibleRect = new Rect( 20, 20, 600, 1300 );
		Rect contentRect = new Rect( 0, 0, visibleRect.width, 1800 );

		m_scroll = GUI.BeginScrollView( visibleRect, m_scroll, contentRect, true, true );

		GUILayout.BeginHorizontal();

		// Skips index 0, the page that the Back to Contents button selects.
		List<DebugMenuPage> pages = m_debugMenu.m_menuPages.Skip(1).ToList();
		
		for(int i = 0; i < pages.Count; i++)
			{
			DebugMenuPage page = pages[i];
				
			if (GUILayout.Button(page.Name, GUILayout.Width(250), GUILayout.Height(50)))
				{
				// Passes the index from the full list, not from pages, because Skip(1) shifts
				// every position down by one.
				m_debugMenu.ChangeSheet( m_debugMenu.m_menuPages.IndexOf(page) );
				}
			
			// Closes the row after every second button and opens a new one, and the final
			// EndHorizontal closes whichever row is open. For example, five pages give rows of 2,
			// 2 and 1.
			if (++columnCount >= kColumnCount)
				{
				columnCount = 0;
				GUILayout.EndHorizontal();
				GUILayout.BeginHorizontal();
				}
			}
		
		GUILayout.EndHorizontal();

		GUI.EndScrollView();
		}

	// PageSorter
	//
	private int PageSorter(DebugMenuPage x, DebugMenuPage y)
		{
		return x.Name.CompareTo(y.Name);
		}
	}

}
