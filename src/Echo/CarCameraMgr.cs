namespace Echo
{
	using UnityEngine;
	using System.Collections;

	/// <summary>
	/// Owns the chase camera. It follows its target down the road (z only, so the CameraShaker on
	/// the camera keeps x and y) and passes shake requests on as "kShakeCamera".
	/// </summary>
	public class CarCameraMgr : MonoBehaviour
	{
		[SerializeField] private GameObject m_chaseCameraPrefab;

		/// <summary>
		/// Distance along the road from the target to the camera.
		/// </summary>
		[SerializeField] private float m_chaseDistance = -12.0f;

		private GameObject m_chaseCamera;
		private GameObject m_target;

		/// <summary>
		/// Creates the chase camera on first use and aims it at the player car.
		/// </summary>
		public void StartUp()
		{
			if (m_chaseCamera == null)
			{
				m_chaseCamera = Instantiate(m_chaseCameraPrefab, transform);
			}
			SetTarget(EchoServiceLocator.singleton.PlayerCar.gameObject);
		}

		public void SetTarget(GameObject target)
		{
			m_target = target;
		}

		public GameObject GetCurrentChaseCamera()
		{
			return m_chaseCamera;
		}

		/// <summary>
		/// Shakes the chase camera for time seconds after delay seconds.
		/// </summary>
		public void StartShake(float time, float magnitude, float period, float delay)
		{
			StartCoroutine(Shake(time + "," + magnitude + "," + period, delay));
		}

		private IEnumerator Shake(string args, float delay)
		{
			if (delay > 0.0f)
			{
				yield return new WaitForSeconds(delay);
			}
			EchoSignalManager.Instance.EmitSignal<string>("kShakeCamera", args);
		}

		void LateUpdate()
		{
			if (m_chaseCamera == null || m_target == null)
				return;

			Vector3 position = m_chaseCamera.transform.position;
			position.z = m_target.transform.position.z + m_chaseDistance;
			m_chaseCamera.transform.position = position;
		}
	}
}
