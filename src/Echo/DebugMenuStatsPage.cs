/*
 * Debug page showing each stat from the user stats file as a key with an editable text field.
 * Stats are read from the file once, when the stats manager is first found. Any edit in a frame
 * writes the whole dictionary back and makes the StatsManager load its stats again. The static
 * file helpers pass the JSON through the same EncryptDecrypt call in both directions.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

using LitJson;


namespace Echo
{
public class DebugMenuStatsPage : DebugMenuPage
	{
	StatsManager 						m_statsManager;
	Dictionary<string, string> 			m_savedStats;
	Vector2 							m_scrollPosition = Vector2.zero;

	protected DebugMenuStatsPage() {}

	public DebugMenuStatsPage( DebugMenu debugMenu,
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
		m_statsManager = EchoServiceLocator.singleton.StatsManager;

		// Without a manager the file is not read now; CustomizedOnGUI retries Initialize each
		// frame until the manager appears.
		if (m_statsManager != null)
			{
			m_savedStats = GetSavedStatsFromFile();
			}
		}

	// CustomizedOnGUI
	//
	void CustomizedOnGUI()
		{
		//----------------------
		if (m_statsManager == null)
			{
			GUILayout.Label( "Stats Manager not found." );
			Initialize();
			return;
			}

		m_scrollPosition = GUILayout.BeginScrollView( m_scrollPosition );

		bool areStatsDirty = false;

		// Loops over a copy of the keys so that values in m_savedStats can be replaced inside the
		// loop. With no file the list is empty and no rows are drawn.
		List<string> keys = m_savedStats != null ? new List<string>(m_savedStats.Keys) : new List<string>();

		foreach(string key in keys)
			{
			string value = m_savedStats[key];
			GUILayout.BeginHorizontal();
			GUILayout.Label(key, GUILayout.Width(100f));
			string newValue = GUILayout.TextField(value, GUILayout.Width(100f));
			GUILayout.EndHorizontal(); 

			if(newValue != value)
				{
				m_savedStats[key] = newValue;
				areStatsDirty = true;
				}
			}

		// Each changed keystroke saves the file and reloads the stats, so typing one character
		// causes one write.
		if (areStatsDirty)
			{
			SaveStatsToFile( m_savedStats );
			EchoServiceLocator.singleton.StatsManager.LoadStats();
			}

		GUILayout.EndScrollView();
		}

	// GetSavedStatsFromFile
	//
	public static Dictionary<string, string> GetSavedStatsFromFile()
		{
		// Stays null when the file does not exist, and callers treat that as no stats.
		Dictionary<string, string> statsData = null;
		if (File.Exists( Application.persistentDataPath + "/user_stats.json"))
			{
			StreamReader reader = new StreamReader(Application.persistentDataPath + "/user_stats.json");
			string encryptedData = reader.ReadToEnd();
			// The same call undoes the transform that SaveStatsToFile applies before writing.
			string data = SimpleXOREncryption.EncryptorDecryptor.EncryptDecrypt(encryptedData);
			statsData = JsonMapper.ToObject<Dictionary<string, string>>(data);
			reader.Close();
			}
		return statsData;
		}


	// SaveStatsToFile
	//
	public static void SaveStatsToFile( Dictionary<string, string> stats )
		{
		//----------------------------------------------------------------
		string data = JsonMapper.ToJson(stats);
		string encryptedData = SimpleXOREncryption.EncryptorDecryptor.EncryptDecrypt(data);

		StreamWriter writer = new StreamWriter(Application.persistentDataPath + "/user_stats.json");
		writer.Write(encryptedData);
		writer.Close();
		}


	}

}
