/*
 * Holds a list of experience amounts, each paired with a reward string, set in the editor and read
 * through ExpTable.
 */
namespace Echo
{
	using UnityEngine;
	using System.Collections.Generic;

	[CreateAssetMenu(fileName = "_ExpTable", menuName = "Inventory/Experience Table", order = 2)]
	public class ExperienceTable : ScriptableObject
	{
        [System.Serializable]
        public struct ExperienceItem
        {
            public int amount;
            public string reward;
        }

        [SerializeField]
        private List<ExperienceItem> m_experienceTable;

        /// <summary>
        /// Returns the serialized list itself, so changes made through it alter the asset's data.
        /// </summary>
        public List<ExperienceItem> ExpTable
        {
            get { return m_experienceTable; }
        }
    }
}
