/*
 * A cell for a slot that has no mission. Setup ignores any manifest, warning in debug builds when
 * one is passed, clears ManifestId and stores the slot index on the cell and its button.
 */
using VelvaLia;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Echo;

namespace Echo
{
	public class MissionsDialogW2ECell : MissionsDialogCell
	{
		public override void Setup(MissionManifest manifest, int index)
		{
			if (manifest != null)
			{
				if (Debug.isDebugBuild)
				{
					Debug.LogWarning("Reusing a w2e cell, and it received parameters that weren't expected: " +
						ManifestId + ", " + CellIndex + ", " + (manifest != null ? manifest.MissionId : "null"));
				}
			}

			ManifestId = string.Empty;
			CellIndex = index;

			Button.IntParam = index;
		}
	}
}
