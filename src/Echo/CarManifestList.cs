namespace Echo
{
	using UnityEngine;
	using System.Collections.Generic;

	/// <summary>
	/// The car list prefab ("InitCars_CML" in bundle "initial_cml") that InventoryManager loads at
	/// start.
	/// </summary>
	public class CarManifestList : MonoBehaviour
	{
		[SerializeField]
		private List<CarManifest> m_carManifests = new List<CarManifest>();

		public IEnumerable<CarManifest> CarManifests { get { return m_carManifests; } }
	}
}
