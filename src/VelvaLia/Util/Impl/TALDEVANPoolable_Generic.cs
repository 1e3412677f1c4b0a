using UnityEngine;
using VelvaLia.Util.API;

namespace VelvaLia.Util.Impl
{
	/**
		Fills in generic poolable functionality, so a new object won't need to implement this:
		* Create local var reference to local pos, rot, and scal and restore at poolCreate and repool
		* Return the selected expand type, and initial pool size
	**/
	public class TALDEVANPoolable_Generic : MonoBehaviour, IPoolable
	{	
		/// <summary>
		/// These hold the local transform captured in OnPoolCreate, meaning local to the manager,
		/// because the object has already been reparented under it at that point.
		/// </summary>
		private Vector3 m_localEulerAngles = default(Vector3);
		private Vector3 m_localScale = default(Vector3);
		private Vector3 m_localPosition = default(Vector3);
		public PoolExpandType _ExpandType;
		/// <summary>
		/// Serialized, so the inspector value overrides 8. A value of 0 or less leaves the pool
		/// empty at startup, and it then relies on its expand type.
		/// </summary>
		public int _InitialPoolSize = 8;
		
		

		// Initial size of pool
		public virtual int GetInitialPoolSize()
		{
			return _InitialPoolSize;
		}

		// Expand type to use when pool is out
		public virtual PoolExpandType GetPoolExpandType()
		{
			return _ExpandType;
		}

		// On pool create - store current transform
		public virtual void OnPoolCreate()
		{
			m_localEulerAngles = gameObject.transform.localEulerAngles;
			m_localScale = gameObject.transform.localScale;
			m_localPosition = gameObject.transform.localPosition;
		}

		public virtual void OnPoolGet() {
		}

		public virtual void OnPoolStart() {
		}

		// On pool put - rollback current transform
		public virtual void OnRepool()
		{
			// This restores local values relative to whatever parent the object has now, before
			// Pool reparents it under the manager.
			gameObject.transform.localEulerAngles = m_localEulerAngles;
			gameObject.transform.localScale = m_localScale;
			gameObject.transform.localPosition = m_localPosition;
		}

		private void OnDestroy() {

		}
	}
}
