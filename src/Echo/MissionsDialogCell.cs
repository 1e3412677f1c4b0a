using VelvaLia;
using UnityEngine;
using UnityEngine.UI;

namespace Echo
{
	/// <summary>
	/// One mission slot of the missions screen: the mission's name, its progress and a trash
	/// button keyed by the slot index. Child 0 is the part that slides in and out.
	/// </summary>
	public class MissionsDialogCell : MonoBehaviour
	{
		[SerializeField] private Text NameLabel = null;
		[SerializeField] private Text ProgressLabel = null;
		[SerializeField] protected SignalButton Button = null;

		public string ManifestId { get; protected set; }
		public int CellIndex { get; set; }

		public virtual void Setup(MissionManifest manifest, int index)
		{
			ManifestId = manifest.MissionId;
			CellIndex = index;

			NameLabel.text = EchoServiceLocator.singleton.LocMgr.GetLocalizedString(manifest.MissionName);
			ProgressLabel.text = manifest.GetProgressString();
			Button.IntParam = index;
		}
	}
}
