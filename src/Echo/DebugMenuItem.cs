/*
 * Base for debug menu entries, holding a column number and a screen rectangle that subclasses may
 * recompute.
 */
using UnityEngine;

namespace Echo
{
	public class DebugMenuItem
	{
		public int Column
		{
			get;
			protected set;
		}

		public Rect Rect
		{
			get;
			protected set;
		}

		public DebugMenuItem() {}

		public virtual void SetupRect(float xOffset, float yOffset, float width, float height, int column)
		{
			Column = column;
			Rect = new Rect(xOffset, yOffset, width, height);
		}

		public virtual void UpdateRect(float width)
		{
			// Keeps y and height; x is 20 + column × (width + 20), so column 2 at width 100 sits
			// at x = 260.
			Rect = new Rect(20.0f + Column * (width + 20.0f), Rect.y, width, Rect.height);
		}

		public virtual void OnGUI() {}
	}
}
