// Stand-in for PlayMaker's Fsm, FsmStateAction and PlayMakerFSM (PlayMaker is not available here): the FSM keeps its
// variables, the state it was set to and the events it received. What a designed graph does is given by the host as
// calls (OnEvent, OnState, as a graph's CallMethod actions with a Wait before them): the method of an object called by
// name after a delay when the event is sent or the state is set; they are copied with the object and point at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HutongGames.PlayMaker;

namespace HutongGames.PlayMaker
{
    public class Fsm
    {
        public Fsm(PlayMakerFSM owner) { Owner = owner; }

        public PlayMakerFSM Owner { get; private set; }
        public GameObject GameObject { get { return Owner != null ? Owner.gameObject : null; } }
        public FsmVariables Variables { get; } = new FsmVariables();
        public string ActiveStateName { get; set; } = "";
        public List<string> ReceivedEvents { get; } = new List<string>();

        public void Event(string eventName)
        {
            ReceivedEvents.Add(eventName);
            if (Owner != null) Owner.Run(eventName, false);
        }
        public void Event(FsmEvent fsmEvent) { if (fsmEvent != null) Event(fsmEvent.Name); }

        public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
        {
            if (ownerDefault == null) return null;
            return ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner ? GameObject : ownerDefault.GameObject.Value;
        }
    }

    /// <summary>Host side: one call of a designed graph, run when its event is sent (or its state set), after its delay in
    /// seconds; an FsmBool argument is read from the FSM's variable of its name when the call runs.</summary>
    [Serializable]
    public class FsmCall
    {
        public string m_name;
        public bool m_isState;
        public float m_delay;
        public UnityEngine.Object m_target;
        public string m_methodName;
        public object[] m_args;

        internal void Invoke(FsmVariables variables)
        {
            if (m_target == null) return;
            object[] args = Array.ConvertAll(m_args, a => a is FsmBool b ? (object)variables.GetFsmBool(b.Name).Value : a);
            foreach (System.Reflection.MethodInfo m in m_target.GetType().GetMethods())
                if (m.Name == m_methodName && !m.IsStatic && m.GetParameters().Length == args.Length) { m.Invoke(m_target, args); return; }
        }
    }

    public abstract class FsmStateAction
    {
        public Fsm Fsm { get; set; }
        public bool Finished { get; private set; }

        public virtual void Reset() { }
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public virtual void OnExit() { }
        public void Finish() { Finished = true; }
    }
}

public class PlayMakerFSM : MonoBehaviour
{
    [System.NonSerialized] Fsm m_fsm;
    List<FsmCall> m_calls = new List<FsmCall>();

    public Fsm Fsm { get { return m_fsm ?? (m_fsm = new Fsm(this)); } }
    public FsmVariables FsmVariables { get { return Fsm.Variables; } }
    public string ActiveStateName { get { return Fsm.ActiveStateName; } }
    public List<string> ReceivedEvents { get { return Fsm.ReceivedEvents; } }

    public void SendEvent(string eventName) { Fsm.Event(eventName); }
    public void SetState(string stateName)
    {
        Fsm.ActiveStateName = stateName;
        Run(stateName, true);
    }

    // host side: what the designed graph does on this event, or on entering this state
    public void OnEvent(string eventName, float delay, UnityEngine.Object target, string methodName, params object[] args)
    {
        m_calls.Add(new FsmCall { m_name = eventName, m_delay = delay, m_target = target, m_methodName = methodName, m_args = args });
    }

    public void OnState(string stateName, float delay, UnityEngine.Object target, string methodName, params object[] args)
    {
        m_calls.Add(new FsmCall { m_name = stateName, m_isState = true, m_delay = delay, m_target = target, m_methodName = methodName, m_args = args });
    }

    internal void Run(string name, bool isState)
    {
        foreach (FsmCall call in m_calls.ToArray())
            if (call.m_name == name && call.m_isState == isState)
            {
                if (call.m_delay > 0f) StartCoroutine(Later(call));
                else call.Invoke(Fsm.Variables);
            }
    }

    IEnumerator Later(FsmCall call)
    {
        yield return new WaitForSeconds(call.m_delay);
        call.Invoke(Fsm.Variables);
    }
}

public class PlayMakerGUI : MonoBehaviour
{
    static PlayMakerGUI s_instance;

    // the one in the scene, made on first use when there is none
    public static PlayMakerGUI Instance
    {
        get
        {
            if (s_instance == null) s_instance = FindObjectOfType<PlayMakerGUI>();
            if (s_instance == null) s_instance = new GameObject("PlayMakerGUI").AddComponent<PlayMakerGUI>();
            return s_instance;
        }
    }
}
