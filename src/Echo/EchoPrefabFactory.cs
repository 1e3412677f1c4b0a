using VelvaLia.Util.API;
using VelvaLia.Util.Impl;

namespace Echo
{
	/// <summary>
	/// Instantiates Prefabs based on a Prefab Map Ref
	/// </summary>
	public class EchoPrefabFactory : TALDEVANPrefabFactory
	{
		/// <summary>
		/// Adds nothing to TALDEVANPrefabFactory; the prefab map is passed straight to the base.
		/// </summary>
		public EchoPrefabFactory (IPrefabMap prefabMap) : base (prefabMap)
		{ 
			//class ctor
		}
	}
} //ns Echo
