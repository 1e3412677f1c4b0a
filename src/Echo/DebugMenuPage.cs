/*
 * Base debug menu page. It draws a row of navigation buttons (previous, next, contents, close)
 * that call the owning DebugMenu, then either hands drawing to the CustomOnGUI delegate or draws
 * its own items. Items are placed as they are added: AddItem stamps each one with the current x/y
 * offset and column and moves the y offset down, GoToNextColumn resets y and shifts x, and
 * ClearItems resets the cursor. At draw time the items are grouped by column, each column inside
 * its own scroll view. Setting Dirty makes the next draw resize every item to the scaled width.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Echo
{
public class DebugMenuPage
	{
	private const int	kMaxColumns 		= 2;
	private const int	kPageButtonWidth	= 64;

	
	protected List<DebugMenuItem>	m_menuItems;

	public Action					CustomOnGUI;
	public string					Name { get; protected set; }
	public bool						Dirty { get; set; }
	public bool						UseFullWidth;

	
	protected DebugMenu				m_debugMenu;
	/// <summary>
	/// Layout cursor for the next AddItem. 80 leaves room below the navigation row, and
	/// GoToNextColumn and ClearItems restore it.
	/// </summary>
	private int						m_currentYOffset = 80;
	private int						m_currentXOffset = 10;
	private int						m_currentColumn = 0;

	/// <summary>
	/// One scroll position shared by both column scroll views, so the columns scroll together.
	/// </summary>
	private Vector2 				m_scrollPosition = Vector2.zero;
	

	// ctor
	//
	protected DebugMenuPage() {}
	public DebugMenuPage( DebugMenu debugMenu, string name )
		{
		//-------------------------------------------
		Name = name;
		m_menuItems = new List<DebugMenuItem>();
		m_debugMenu = debugMenu;
		}


	// OnGUI
	//
	public void OnGUI()
		{
		// Dividing by the menu scale turns the width into GUI units at that scale. For example,
		// width 300 at scale 1.5 gives 200, and UseFullWidth doubles it to 400.
		int adjustedMenuItemWidth = (int)(m_debugMenu.m_menuItemWidth/m_debugMenu.m_scale);
		if (UseFullWidth)
			{
			adjustedMenuItemWidth *= 2;
			}

		if (Dirty)
			{
			// Widths reach the items only while Dirty is set, and the flag is cleared so the
			// resize runs once per change.
			m_menuItems.ForEach( item => { item.UpdateRect(adjustedMenuItemWidth); } );
			Dirty = false;
			}

		GUILayout.BeginHorizontal();
		if (GUILayout.Button("<<<", GUILayout.Width(kPageButtonWidth), GUILayout.Height(50)))
			{
			m_debugMenu.ChangeSheet( -1 );
			}

		if (GUILayout.Button(">>>", GUILayout.Width(kPageButtonWidth), GUILayout.Height(50)))
			{
			m_debugMenu.ChangeSheet( 1 );
			}

		if (GUILayout.Button("Back to Contents", GUILayout.Width(140), GUILayout.Height(50)))
			{
			// Back to table of contents
			m_debugMenu.SetSheet( 0 );
			}
		
		if (GUILayout.Button("Close", GUILayout.Width(60), GUILayout.Height(50)))
			{
			m_debugMenu.Close();
			}

		GUILayout.EndHorizontal();

		if (CustomOnGUI != null)
			{
			CustomOnGUI();
			// A custom page never draws m_menuItems.
			return;
			}
		
		if (m_menuItems.Count > 0)
			{

			// Items whose Column lies outside 0..kMaxColumns-1 are never drawn.
			for(int column = 0; column < kMaxColumns; column++)
				{
				List<DebugMenuItem> items = m_menuItems.Where(x => x.Column == column).ToList();
				if (items.Count == 0)
					{
					continue;
					}

				Rect first 	= items[0].Rect;
				Rect last 	= items[items.Count-1].Rect;

				bool useScrollView = true;
				if (useScrollView)
					{
					// The viewport starts at the column's first item, is 20 wider than an item,
					// and is the scaled window height minus 70 tall. The content ends 10 below the
					// last item, which relies on AddItem placing items top to bottom.
					Rect scrollView = new Rect( first.x, first.y, adjustedMenuItemWidth+20, m_debugMenu.m_windowHeight/m_debugMenu.m_scale-70 );
					Rect scrollRect = new Rect( scrollView.x, scrollView.y, scrollView.width, last.yMax + 10 );
					m_scrollPosition = GUI.BeginScrollView( scrollView, m_scrollPosition, scrollRect );
					}

				items.ForEach( item => { item.OnGUI();} );
				
				if (useScrollView)
					{
					GUI.EndScrollView();
					}
				}
			}
		else
			{
			GUI.Label(new Rect(20, m_currentYOffset, 250, 250), "Nothing has been added to this debug menu page! [" + Name + "]");
			}
		}

	// AddVerticalSpace
	//
	public void AddVerticalSpace(int height)
		{
		//------------------------------------
		m_currentYOffset += height;
		}


	// GoToNextColumn
	//
	public void GoToNextColumn()
		{
		//---------------------------
		m_currentColumn++;
		m_currentYOffset = 80;
		// Column n starts at x = 30 + n*(width+40), so a width of 200 puts column 1 at 270. This
		// uses the unscaled item width.
		m_currentXOffset = 30 + m_currentColumn * (m_debugMenu.m_menuItemWidth + 40);

		// This only warns. Later items still take the out-of-range column, and OnGUI then skips
		// them.
		if (m_currentColumn > kMaxColumns-1 && Debug.isDebugBuild)
			{
			Debug.LogWarning("DebugMenuPage - Debug menu item outside bounds!");
			}
		}


	// AddItem
	//
	public void AddItem(DebugMenuItem menuItem, int height = DebugMenu.kMenuItemHeight)
		{
		//------------------------------------------------------------
		menuItem.SetupRect( m_currentXOffset, m_currentYOffset, m_debugMenu.m_menuItemWidth, height, m_currentColumn );

		// Height plus the fixed spacing advances the cursor, so items in one column do not
		// overlap.
		m_currentYOffset += height+DebugMenu.kItemVerticalSpacing;
		m_menuItems.Add(menuItem);
		}


	// ClearItems
	//
	public void ClearItems()
		{
		//-----------------------
		m_currentXOffset = 10;
		m_currentYOffset = 80;
		m_currentColumn = 0;
		m_menuItems.Clear();
		}
	}

}
