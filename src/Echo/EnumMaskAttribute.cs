/*
 * Inspector attribute holding an enum type, plus a bit test: index 2 checks mask bit 4.
 */
using UnityEngine;
using System;

namespace Echo
{
	public class EnumMaskAttribute : PropertyAttribute
	{
		public Type propertyType;
		public EnumMaskAttribute(Type enumType)
		{
			this.propertyType = enumType;
		}
		
		public static bool ContainsValue(int mask, int enumIndex)
		{
			return ((mask & (1 << enumIndex)) > 0);
		}
	}
}
