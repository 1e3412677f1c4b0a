using UnityEngine;
using System;
using System.Reflection;

namespace VelvaLia.Attributes
{
	/// <summary>
	/// Property attribute holding two static converters between a UnityEngine.Object and its string
	/// path.
	/// </summary>
	public class TALDEVANObjectToStringAttribute : PropertyAttribute
	{
		public TransformToDelegate m_transformTo;
		public TransformFromDelegate m_transformFrom;
		
	    /// <summary>
	    /// Containerclass delegates must be static, one to return a path
		/// The other should take a path as an argument.
	    /// </summary>
	    /// <param name="containerClass"></param>
	    /// <param name="delegateToName"></param>
	    /// <param name="delegateFromName"></param>
		public TALDEVANObjectToStringAttribute(Type containerClass, string delegateToName, string delegateFromName)
		{
			// Both methods are found by name among public and non-public statics; a missing name
			// or mismatched signature throws while the attribute is being constructed.
			m_transformTo = (TransformToDelegate)Delegate.CreateDelegate(typeof(TransformToDelegate), null, containerClass.GetMethod(delegateToName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static));
			m_transformFrom = (TransformFromDelegate)Delegate.CreateDelegate(typeof(TransformFromDelegate), null, containerClass.GetMethod(delegateFromName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static));
			
		}
		
		public delegate UnityEngine.Object TransformFromDelegate(string representation);
		public delegate string TransformToDelegate(UnityEngine.Object ob);
		
				
	}
}
