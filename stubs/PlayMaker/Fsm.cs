// Stand-in for PlayMaker's Fsm, FsmStateAction and PlayMakerFSM (PlayMaker is not available here): there are no
// designed states to run, so the FSM keeps its variables, the state it was set to and the events it received.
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

        public void Event(string eventName) { ReceivedEvents.Add(eventName); }
        public void Event(FsmEvent fsmEvent) { if (fsmEvent != null) Event(fsmEvent.Name); }

        public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
        {
            if (ownerDefault == null) return null;
            return ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner ? GameObject : ownerDefault.GameObject.Value;
        }
    }

    public abstract class FsmStateAction
    {
        public Fsm Fsm { get; set; }
        public bool Finished { get; private set; }

        public virtual void Reset() { }
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public void Finish() { Finished = true; }
    }
}

public class PlayMakerFSM : MonoBehaviour
{
    [System.NonSerialized] Fsm m_fsm;

    public Fsm Fsm { get { return m_fsm ?? (m_fsm = new Fsm(this)); } }
    public FsmVariables FsmVariables { get { return Fsm.Variables; } }
    public string ActiveStateName { get { return Fsm.ActiveStateName; } }
    public List<string> ReceivedEvents { get { return Fsm.ReceivedEvents; } }

    public void SendEvent(string eventName) { Fsm.Event(eventName); }
    public void SetState(string stateName) { Fsm.ActiveStateName = stateName; }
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
