/*
 * Abstract base for game states. Initialize records the concrete subclass's type name as
 * StateName, OnEnter and OnExit set and clear Active, and the three per-frame hooks do nothing
 * until they are overridden. Overrides must call the base method to keep Active and StateName
 * current.
 */
using VelvaLia.State.Api;
using UnityEngine;

namespace VelvaLia.State.Impl
{
    public abstract class TALDEVANGameState : IESPGameState
    {
        protected bool m_active = false;
        protected string m_stateName = string.Empty;

        public bool Active
        {
            get
            {
                return m_active;
            }
        }

        public string StateName
        {
            get
            {
                return m_stateName;
            }
        }

        public virtual void Initialize()
        {
            // GetType returns the runtime subclass, so a state class named Foo gets the name
            // "Foo".
            m_stateName = GetType().Name;

        }

        public virtual void OnEnter()
        {
            m_active = true;
        }

        public virtual void Update()
        {
        }

        public virtual void FixedUpdate()
        {
        }

        public virtual void LateUpdate()
        {
        }

        public virtual void OnExit()
        {
            m_active = false;
        }
    }
}
