/*
 * Draws a paged immediate-mode debug window. Its pages are built in Start and rebuilt from scratch
 * on the StartGame signal and on every scene load. A DebugButton UI signal opens it only in debug
 * builds, and Show and Close toggle visibility, set Time.timeScale and emit open and close
 * signals. OnGUI scales the layout against a 700-pixel reference width, and WindowFunction draws
 * the current page or, with no pages, a message and a Close button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Echo;

namespace Echo
{
	public class DebugMenu : MonoBehaviour
	{
		public const int kIndent = 20;
		public const int kBorder = 40;
		public const int kMenuItemHeight = 50;
		public const int kItemVerticalSpacing = 10;
		public const int kItemHorizontalSpacing = 10;

		public float m_scale = 1.0f;
		public bool m_visible = false;

		public Rect m_windowRect = new Rect(0, 0, 0, 0);
		public int m_windowWidth = 320;
		public int m_windowHeight = 480;
		public int m_menuItemWidth = 0;

		public List<DebugMenuPage> m_menuPages = new List<DebugMenuPage>();
		public int m_currPage = 0;

		private void Start()
		{
			CreatePages();
			VelvaLia.TaldevanSignalManager.Instance.SubscribeToSignal<string, object>("UIButtonPressed", OnUIButtonPressed);
			EchoSignalManager.Instance.SubscribeToSignal("StartGame", this.OnStartGame);
			SceneManager.sceneLoaded += OnSceneLoaded;
		}

		private void OnDestroy()
		{
			VelvaLia.TaldevanSignalManager.Instance.UnsubscribeToSignal<string, object>("UIButtonPressed", OnUIButtonPressed);
			EchoSignalManager.Instance.UnsubscribeToSignal("StartGame", this.OnStartGame);
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}

		private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			OnStartGame();
		}

		private void OnUIButtonPressed(string buttonType, object parameter)
		{
			switch(buttonType)
			{
				case "DebugButton": if(Debug.isDebugBuild) { this.Show(); } break;
			}
		}

		private void OnStartGame()
		{
			this.m_menuPages.Clear();
			this.m_currPage = 0;
			CreatePages();
		}

		public void Show()
		{
			this.m_visible = true;
			// A timeScale of 0 pauses time-scaled gameplay while the menu is up. Close sets it to
			// 1 rather than to any earlier value.
			Time.timeScale = 0f;
			EchoSignalManager.Instance.EmitSignal("kDebugMenuShow");
		}

		public void Close()
		{
			this.m_visible = false;
			Time.timeScale = 1f;
			EchoSignalManager.Instance.EmitSignal("kDebugMenuClose");
		}

		public DebugMenuPage GetMenuPage(string pageName)
		{
			// Finds a page by name and creates and appends one when none matches, so repeated
			// calls with the same name share a single page.
			DebugMenuPage menuPage = m_menuPages.FirstOrDefault(x => x.Name == pageName);

			if(menuPage == null)
			{
				menuPage = new DebugMenuPage(this, pageName);
				m_menuPages.Add(menuPage);
			}

			return menuPage;
		}

		public void SetSheet(int sheet)
		{
			m_currPage = sheet;
		}

		public void ChangeSheet(int amount)
		{
			// Wrapping is one step, not modular. With 10 pages, going back from 0 lands on 9, and
			// any overshoot past the end, such as 8 plus 5, lands on 0.
			this.m_currPage += amount;

			if(this.m_currPage < 0)
			{
				this.m_currPage = this.m_menuPages.Count - 1;
			}
			else if(this.m_currPage >= m_menuPages.Count)
			{
				this.m_currPage = 0;
			}
		}

		private void OnGUI()
		{
			if(m_visible)
			{
				// On a 1400 by 800 screen the scale is 2, so items are 1080 wide and the window is
				// 1360 by 760. Whenever that size changes, every page is marked dirty.
				this.m_scale = Screen.width / 700.0f;
				Vector3 scaleVec = new Vector3(m_scale, m_scale, 1f);

				if(m_windowWidth != Screen.width - kBorder || this.m_windowHeight != Screen.height - kBorder)
				{
					this.m_windowWidth = Screen.width - kBorder;
					this.m_windowHeight = Screen.height - kBorder;

					this.m_menuPages.ForEach(page => page.Dirty = true);
				}

				this.m_menuItemWidth = (int)(540 * this.m_scale);

				// GUI.matrix scales everything drawn afterwards, which is why the window size
				// below is divided by m_scale: (1360 - 20) / 2 gives 670 units, drawn as 1340
				// pixels.
				GUI.matrix = Matrix4x4.TRS(new Vector3(m_scale, m_scale, 0.0f), Quaternion.identity, scaleVec);

				// The window rectangle takes the brush emplacement (start position) the size of the label and the button.
				m_windowRect = new Rect(kIndent, kIndent, (m_windowWidth - kIndent) / m_scale, (m_windowHeight - kIndent) / m_scale);

				// Make the window.
				m_windowRect = GUI.Window(0, m_windowRect, WindowFunction, this.m_menuPages.Count <= m_currPage ? "Debug Window" : m_menuPages[m_currPage].Name);
			}
		}

		private void WindowFunction(int windowID)
		{
			if(this.m_menuPages.Count > 0)
			{
				m_menuPages[m_currPage].OnGUI();
			}
			else
			{
				GUI.Label(new Rect(kIndent, kIndent, m_windowWidth - kBorder, kMenuItemHeight), "No menu pages have been setup for the debug menu!");

				if(GUI.Button(new Rect(kIndent, kIndent + kMenuItemHeight + kItemVerticalSpacing, m_menuItemWidth, kMenuItemHeight), "Close"))
				{
					this.Close();
				}
			}
		}

		private void CreatePages()
		{
			CreateTableOfContents();
			this.CreateGenericDebugPage<DebugMenuGameConfigPage>("Game Config"); 
			this.CreateGenericDebugPage<DebugMenuCarPage>("Player");
			this.CreateGenericDebugPage<DebugMenuFodderPage>("Fodder Spawner");
			this.CreateGenericDebugPage<DebugMenuAiSpawnerPage>("Ai Spawner");
			this.CreateGenericDebugPage<DebugMenuStatsPage>("Stats");
			this.CreateGenericDebugPage<DebugMenuWeaponPage>("Weapons");
			this.CreateGenericDebugPage<DebugMenuBlobPage>("Blob");
			this.CreateGenericDebugPage<DebugMenuMissionsPage>("Missions");
			this.CreateGenericDebugPage<DebugMenuEnergyPage>("Energy");
		}

		private void CreateTableOfContents()
		{
			DebugMenuPage tocPage = GetMenuPage("Table of Contents");
			tocPage.AddItem(new DebugMenuTOC(this), kMenuItemHeight);
		}

		private void CreateGenericDebugPage<T>(string name) where T : DebugMenuPage
		{
			T page = this.m_menuPages.FirstOrDefault(x => x.Name == name) as T;

			if(page == null)
			{
				// Activator calls the page type's public (DebugMenu, string) constructor, so each
				// page type added here needs one. A page already present with that name is kept.
				page = Activator.CreateInstance(typeof(T), this, name) as T;
				this.m_menuPages.Add(page);
			}
		}

		public static float DebugFloatField(string name, float currValue)
		{
			float returnValue = currValue;

			GUILayout.BeginHorizontal();
			GUILayout.Label(name);
			// The value -1000 marks "no value": it shows as an empty field, and any text that
			// doesn't parse as a float returns -1000. Callers must store the result and pass it
			// back on the next call for edits to persist.
			string fieldValue = currValue != -1000f ? currValue.ToString() : string.Empty;
			fieldValue = GUILayout.TextField(fieldValue);

			float tempValue;

			if(float.TryParse(fieldValue, out tempValue))
			{
				returnValue = tempValue;
			}
			else
			{
				returnValue = -1000f;
			}

			GUILayout.EndHorizontal();
			
			return returnValue;
		}
	}
}
