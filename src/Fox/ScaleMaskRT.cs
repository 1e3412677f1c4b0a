/*
 * Sets this object's local x scale to the parent rect's width, once at start and every frame while
 * UpdateEveryFrame is on.
 */
namespace Fox{
	using UnityEngine;
	
	public class ScaleMaskRT : MonoBehaviour 
	{
		public RectTransform ParentRect;
		public bool UpdateEveryFrame;
		public float Scaler;
		
		void Start () 
		{
			Scaler = 1.0f;
			
			SetScale();
		}

		void Update () 
		{
			if(UpdateEveryFrame)
			{
				SetScale();
			}
		}

		private void SetScale()
		{
			Rect parentRect = ParentRect.rect;
			Vector3 localScale = transform.localScale;
			localScale.x = parentRect.width;
			
			transform.localScale = localScale;
		}
	}


}
