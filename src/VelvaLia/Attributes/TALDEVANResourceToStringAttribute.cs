using UnityEngine;

namespace VelvaLia.Attributes
{
	/// <summary>
	/// TALDEVANObjectToString attribute for Assets
	/// This is needed to do prefab/object selection based  strings, 
	/// For system validation, the object will have to be in a Resources folder in the root Assets folder
	/// </summary>
	public class TALDEVANResourceToStringAttribute : TALDEVANObjectToStringAttribute
	{
		/// <summary>
		/// Binds both converters to this class's own private statics, which the base finds through
		/// its non-public lookup.
		/// </summary>
		public TALDEVANResourceToStringAttribute() : base(typeof(TALDEVANResourceToStringAttribute), "TransformResourceToPath", "TransformPathToResource") {}
		
		static string TransformResourceToPath(Object ob)
		{
			return string.Empty;
		}
		
		static bool InResourceFolder(string path)
		{
            // Matches "Assets/Resources/Car.prefab" but not "Resources/Car.prefab", since a slash
            // is required before the folder name.
            return path.Contains("/Resources/");
		}
		
		static Object TransformPathToResource(string path)
		{
			return null;
		}
	}
}
