// Stand-in for PlayMaker's FSM variable types (PlayMaker is not available here): each keeps its value, as set in
// code or through the implicit conversions an action's Reset uses.
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public abstract class NamedVariable
    {
        public string Name { get; set; }
        public bool UseVariable { get; set; }
    }

    public class FsmInt : NamedVariable
    {
        public int Value { get; set; }
        public static implicit operator FsmInt(int value) { return new FsmInt { Value = value }; }
    }

    public class FsmFloat : NamedVariable
    {
        public float Value { get; set; }
        public static implicit operator FsmFloat(float value) { return new FsmFloat { Value = value }; }
    }

    public class FsmBool : NamedVariable
    {
        public bool Value { get; set; }
        public static implicit operator FsmBool(bool value) { return new FsmBool { Value = value }; }
    }

    public class FsmString : NamedVariable
    {
        public string Value { get; set; } = "";
        public static implicit operator FsmString(string value) { return new FsmString { Value = value }; }
    }

    public class FsmObject : NamedVariable
    {
        public Object Value { get; set; }
    }

    public class FsmGameObject : NamedVariable
    {
        public GameObject Value { get; set; }
    }

    public class FsmArray : NamedVariable
    {
        public object[] Values { get; set; } = new object[0];
    }

    public enum OwnerDefaultOption { UseOwner, SpecifyGameObject }

    public class FsmOwnerDefault
    {
        public OwnerDefaultOption OwnerOption { get; set; }
        public FsmGameObject GameObject { get; set; } = new FsmGameObject();
    }

    public class FsmEvent
    {
        public FsmEvent(string name) { Name = name; }
        public string Name { get; private set; }
    }

    // the variables of one FSM by name; a name asked for the first time gets a fresh variable that then keeps its value
    public class FsmVariables
    {
        readonly Dictionary<string, NamedVariable> m_variables = new Dictionary<string, NamedVariable>();

        T Get<T>(string name) where T : NamedVariable, new()
        {
            if (m_variables.TryGetValue(name, out NamedVariable v) && v is T found) return found;
            T created = new T { Name = name };
            m_variables[name] = created;
            return created;
        }

        public FsmInt GetFsmInt(string name) { return Get<FsmInt>(name); }
        public FsmBool GetFsmBool(string name) { return Get<FsmBool>(name); }
        public FsmArray GetFsmArray(string name) { return Get<FsmArray>(name); }
    }
}
