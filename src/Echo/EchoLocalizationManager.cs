/*
 * Loads the game's text strings for the device language. A configuration file maps language names
 * to string table files. Start loads the configuration first, because it picks the file that the
 * string table load then reads. If no language matches, the English table is kept. Lookups return
 * a placeholder for missing keys and rewrite a few specific phrases before returning.
 */
using UnityEngine;
using System.Collections.Generic;
using VelvaLia.Localization;
using LitJson;

namespace Echo
{
    public class EchoLocalizationManager : TaldevanLocalizationManager
    {
        /// <summary>
        /// Defaults to the English table and language until LoadLocalizationConfig finds a matching
        /// entry.
        /// </summary>
        private string m_locFileName = "cvb_english";
        private string m_gameLanguage = "English";

        private Dictionary<string, string> m_stringTable = new Dictionary<string, string>();
        private Dictionary<string, string> m_localizationConfig = new Dictionary<string, string>();


        protected override void Start()
        {
            base.Start();

            // The order matters, because LoadLocalizationConfig sets m_locFileName, which
            // LoadStringTable uses to pick its file.
            bool retVal = LoadLocalizationConfig();
            bool stringTable = LoadStringTable();

            if(!retVal && Debug.isDebugBuild)
                Debug.LogError("Localization configuration file load failure!!");

            if(!stringTable && Debug.isDebugBuild)
                Debug.LogError("String table load failure!!");
        }

        public bool LoadLocalizationConfig()
        {
            bool retVal = false;

            TextAsset locConfig = (TextAsset)Resources.Load("Localization/cvb_localization");
            if(locConfig)
            {
                string allText = locConfig.text;
                // The file is parsed as a flat map from language name to string table file name.
                m_localizationConfig = JsonMapper.ToObject<Dictionary<string,string>>(allText);

                if(Debug.isDebugBuild)
                    Debug.Log("Localization configuration file, localization.json, loaded and contains: " + allText);

                retVal = true;

                // Only an entry whose key equals CurrentLanguage changes the file and language.
                // With no match, the values set before this call stay in place.
                foreach(KeyValuePair<string,string> entry in m_localizationConfig)
                {
                    if(entry.Key == CurrentLanguage)
                    {
                        if(Debug.isDebugBuild)
                            Debug.Log("Localization system using device current language: " + CurrentLanguage);

                        m_locFileName = entry.Value;
                        m_gameLanguage = entry.Key;
                    }
                }
            }
            else
            {
                // A missing configuration file resets both values to English, so the string table
                // load still has a file to try.
                m_locFileName = "cvb_english";
                m_gameLanguage = "English";

                if(Debug.isDebugBuild)
                    Debug.LogError("localization.json not found! Supposed to be in Resources/Localization/cvb_localization.json, try to use " + m_gameLanguage);
            }

            return retVal;
        }

        public bool LoadStringTable()
        {
            bool retVal = false;

            TextAsset locStrings = (TextAsset)Resources.Load("Localization/"+m_locFileName);
            if( locStrings )
            {
                string allText = locStrings.text;
                m_stringTable = JsonMapper.ToObject<Dictionary<string,string>>(allText);

                retVal = true;

                if(Debug.isDebugBuild)
                    Debug.Log("Localization string table " + m_locFileName + ".json loaded, contains: " + m_stringTable.Count + " strings.");
            }
            else
            {
                if(Debug.isDebugBuild)
                    Debug.LogError("FATAL - Localization string table " + m_locFileName + ".json not found! Supposed to be in Resources/Localization directory!");
            }

            // A difference here means the device language had no configuration entry and the
            // fallback language is in use.
            if(CurrentLanguage != m_gameLanguage)
            {
                if(Debug.isDebugBuild)
                    Debug.Log(CurrentLanguage + " is not supported, defaulting to : " + m_gameLanguage);
            }

            return retVal;
        }

        public string GetLocalizedString(string key)
        {
            // Returned for any key absent from the table, including when no table loaded.
            string retVal = "locKeyNotFound!";

            if( m_stringTable.ContainsKey(key) )
            {
                retVal = m_stringTable[key];
            }
            else
            {
                if(Debug.isDebugBuild)
                    Debug.LogWarning("Loc key not found: " + key);
            }

            // Only the first matching rule is applied. The last rule requires the whole string to
            // equal the phrase, not just contain it.
            if(retVal.IndexOf("赚取或购买更多.") > -1) // Get or Buy more
            {
                retVal = retVal.Replace("赚取或购买更多.", "观看广告领取");
            }
            else if(retVal.IndexOf("敏感性") > -1) { // Sensitivity
                retVal = retVal.Replace("敏感性","敏感度");
            }
            else if(retVal.IndexOf("游历") > -1) {
                retVal = retVal.Replace("游历","行进");
            }
            else if(retVal.IndexOf("没有能量了") > -1) { // No energy left
                retVal = retVal.Replace("没有能量了", "恢复能量");
            }
            else if( retVal.Equals("价值") )
            {
                retVal = retVal.Replace("价值", "亮度");
            }

            return retVal;
        }

        public string GetLocalizedString(string key, params object[] values)
        {
            // When the key is missing, the placeholder has no format items, so the values are
            // ignored.
            return string.Format(GetLocalizedString(key), values);
        }
    }
}
