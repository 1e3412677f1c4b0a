using UnityEngine;
using VelvaLia;

namespace Echo
{
	/// <summary>
	/// Tutorial arrow that points at the one control the player must press next.
	/// </summary>
	public class FTUEForceFlowPointer : UIDialogBase
	{
		public class PointerParameters
		{
			public Vector3 Offset;
			public RectTransform Target;
			public Vector3 Rotation;
		}

		[SerializeField] private RectTransform Pointer = null;

		public override void OnShow(object parameter)
		{
			base.OnShow(parameter);
			Setup(parameter as PointerParameters);
		}

		/// <summary>
		/// Places the arrow on the target, moved by the offset and turned by the rotation.
		/// </summary>
		public void Setup(PointerParameters parameters)
		{
			Pointer.position = parameters.Target.position + parameters.Offset;
			Pointer.localEulerAngles = parameters.Rotation;
		}
	}
}
