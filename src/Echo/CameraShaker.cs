/*
 * Shakes the attached transform when the kShakeCamera signal arrives, then puts x, y and rotation
 * back to the pose from before the shake. OnShakeCamera sets duration, strength and wave period
 * and restarts the timers, and Update runs UpdateShake until the duration runs out.
 */
using UnityEngine;
using Echo;

namespace Echo
{
	public class CameraShaker : MonoBehaviour
	{
		private float m_shakeTime = 0f;
		private float m_shakeMag = 0f;
		private float m_shakePeriod = 0.0f;
		private float m_shakeTimer = 0f;
		private float m_camShakeTimer = 0f;
		private Vector3 m_shakeCamOffset = Vector3.zero;
		private Vector3 m_preShakePos = Vector3.zero;
		private Quaternion m_preShakeRot = Quaternion.identity;
		
		void Awake()
		{
			EchoSignalManager.Instance.SubscribeToSignal<string>("kShakeCamera", OnShakeCamera);	
		}
		
		private void OnDestroy()
		{
			EchoSignalManager.Instance.UnsubscribeToSignal<string>("kShakeCamera", OnShakeCamera);	
		}
		
		// Update is called once per frame
		void Update ()
		{
			
			if (m_shakeTimer>0f)
			{
				UpdateShake();
				m_shakeTimer-=Time.deltaTime;
				if (m_shakeTimer<=0)
				{
					transform.position = new Vector3(m_preShakePos.x,m_preShakePos.y,transform.position.z);	//Retain z depth
					transform.rotation = m_preShakeRot;
				}
			}
		}
		
		void UpdateShake()
		{
			const float ShakeScaler = 1f;
			// Strength falls linearly to zero: with magnitude 0.25 and a 1 s duration, half a
			// second in gives 0.125. The offset accumulates and is added to the position each
			// frame, so movement builds on earlier displacement.
			float ShakeOffsetScaler = m_shakeMag*ShakeScaler*m_shakeTimer/m_shakeTime;
			m_camShakeTimer += Time.deltaTime;
			Vector3 wave = new Vector3(Mathf.Sin(m_camShakeTimer/(m_shakePeriod*0.8f)),Mathf.Sin(m_camShakeTimer/(m_shakePeriod)),0);
			m_shakeCamOffset += wave;
			m_shakeCamOffset *= ShakeOffsetScaler;
			transform.position += m_shakeCamOffset;
			transform.rotation.SetLookRotation(m_shakeCamOffset);
			
		}
		
		public void OnShakeCamera(string args)
		{
			// Arguments are "duration,magnitude,period". A field that fails to parse is set to 0
			// by TryParse rather than kept at its default, and a duration of 0 leaves Update idle.
			string[] strArgs = args.Split(',');
			m_shakeTime = 1;
			if(strArgs.Length > 0)
			{
				float.TryParse(strArgs[0], out m_shakeTime);
			}
			m_shakeMag = 0.25f;
			if(strArgs.Length > 1)
			{
				float.TryParse(strArgs[1], out m_shakeMag);
			}
			m_shakePeriod = 0.015f;
			if(strArgs.Length > 2)
			{
				float.TryParse(strArgs[2], out m_shakePeriod);
			}
			// The resting pose is captured only when no shake is running, so a shake that starts
			// during another keeps the first shake's rest.
			if (m_shakeTimer <= 0f)
			{
				m_preShakePos = transform.position;
				m_preShakeRot = transform.rotation;
			}
			m_shakeTimer = m_shakeTime;
			m_camShakeTimer = 0f;
			m_shakeCamOffset = Vector3.zero;
		}
	}
}
