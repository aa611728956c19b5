// Stand-in for NodeCanvas.Framework blackboards: typed variables by name, BBParameter binding, JSON save/load kept in PlayerPrefs.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace NodeCanvas.Framework
{
    public interface IBlackboard
    {
        /// <summary>The variable with that name (of a type assignable to/from ofType when given), or null.</summary>
        Variable GetVariable(string varName, Type ofType = null);
        Variable AddVariable(string varName, Type type);
    }

    [Serializable]
    public abstract class Variable
    {
        [SerializeField] private string _name;

        public string name { get => _name; set => _name = value; }
        public abstract Type varType { get; }
        public abstract object value { get; set; }
    }

    [Serializable]
    public class Variable<T> : Variable
    {
        [SerializeField] private T _value;

        public override Type varType => typeof(T);
        public override object value { get => _value; set => _value = Serial.Convert<T>(value); }
    }

    /// <summary>A component holding named, typed variables.</summary>
    public class Blackboard : MonoBehaviour, IBlackboard
    {
        [SerializeField] private List<Variable> _variables = new List<Variable>();

        public Variable GetVariable(string varName, Type ofType = null)
        {
            if (_variables == null) _variables = new List<Variable>();
            foreach (var v in _variables)
            {
                if (v == null || v.name != varName) continue;
                if (ofType == null || ofType.IsAssignableFrom(v.varType) || v.varType.IsAssignableFrom(ofType)) return v;
            }
            return null;
        }

        public T GetVariableValue<T>(string varName)
        {
            var v = GetVariable(varName);
            return v == null ? default : Serial.Convert<T>(v.value);
        }

        /// <summary>Sets the variable's value; a missing variable is created with the value's type.</summary>
        public Variable SetVariableValue(string varName, object value)
        {
            var v = GetVariable(varName) ?? AddVariable(varName, value?.GetType() ?? typeof(object));
            v.value = value;
            return v;
        }

        public Variable<T> AddVariable<T>(string varName, T value)
        {
            var v = (Variable<T>)AddVariable(varName, typeof(T));
            v.value = value;
            return v;
        }

        /// <summary>Adds a variable of that type (an existing one of the same name is replaced unless its type already fits).</summary>
        public Variable AddVariable(string varName, Type type)
        {
            var old = GetVariable(varName);
            if (old != null && old.varType == type) return old;
            var v = (Variable)Activator.CreateInstance(typeof(Variable<>).MakeGenericType(type));
            v.name = varName;
            if (old != null) _variables[_variables.IndexOf(old)] = v; else _variables.Add(v);
            return v;
        }

        /// <summary>JSON of all variables (engine objects as indices into refs).</summary>
        public string Serialize(List<UnityEngine.Object> refs)
        {
            return JArray.FromObject(_variables ?? new List<Variable>(), Serial.Make(refs)).ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>Restores variable values from JSON. Without refs, engine-object variables keep their values.</summary>
        public bool Deserialize(string json, List<UnityEngine.Object> refs, bool keepObjectReferences)
        {
            if (string.IsNullOrEmpty(json)) return false;
            List<Variable> loaded;
            try { loaded = JArray.Parse(json).ToObject<List<Variable>>(Serial.Make(refs)); }
            catch (Exception e) { Debug.LogError($"Blackboard '{name}': cannot read variables: {e.Message}"); return false; }
            foreach (var nv in loaded)
            {
                if (nv == null || string.IsNullOrEmpty(nv.name)) continue;
                var isObject = typeof(UnityEngine.Object).IsAssignableFrom(nv.varType);
                var old = GetVariable(nv.name);
                if (old != null && old.varType == nv.varType)
                {
                    if (isObject && (refs == null || (keepObjectReferences && nv.value == null))) continue;
                    old.value = nv.value;
                }
                else if (old == null || !isObject || refs != null)
                    AddVariable(nv.name, nv.varType).value = nv.value;
            }
            return true;
        }

        /// <summary>Stores the variables under key in PlayerPrefs (kept across runs) and returns the JSON.</summary>
        public string Save(string key)
        {
            var json = Serialize(new List<UnityEngine.Object>());
            PlayerPrefs.SetString(key, json);
            PlayerPrefs.Save();
            return json;
        }

        /// <summary>Saves under this blackboard's own name (its GameObject's name).</summary>
        public string Save() => Save(gameObject.name);

        /// <summary>Restores what Save(key) stored; false when nothing is stored.</summary>
        public bool Load(string key)
        {
            var json = PlayerPrefs.GetString(key, "");
            if (string.IsNullOrEmpty(json)) return false;
            return Deserialize(json, null, true);
        }
    }

    /// <summary>A blackboard found by its GameObject's name.</summary>
    public class GlobalBlackboard : Blackboard
    {
        public static GlobalBlackboard Find(string name)
        {
            foreach (var g in FindObjectsOfType<GlobalBlackboard>(true))
                if (g != null && g.gameObject.name == name) return g;
            return null;
        }

        /// <summary>The board of a variable path: "Board/var" names the GlobalBlackboard Board, a plain "var" is on local. Null when missing or destroyed.</summary>
        internal static IBlackboard Locate(string path, IBlackboard local, out string varName)
        {
            var slash = path.IndexOf('/');
            varName = slash > 0 ? path.Substring(slash + 1) : path;
            var board = slash > 0 ? Find(path.Substring(0, slash)) : local;
            return board is UnityEngine.Object o && o == null ? null : board;
        }
    }

    /// <summary>A task/node parameter: a literal value, or (when name is set) a variable on the bound blackboard.</summary>
    [Serializable]
    public abstract class BBParameter
    {
        [SerializeField] private string _name;
        [NonSerialized] private IBlackboard _bb;

        /// <summary>Name of the variable to use; null/empty = literal. "Other/var" reads the GlobalBlackboard named Other.</summary>
        public string name { get => _name; set => _name = value; }
        public IBlackboard bb { get => _bb; set => _bb = value; }
        public abstract Type varType { get; }

        protected Variable Resolve(bool create)
        {
            if (string.IsNullOrEmpty(_name)) return null;
            var board = GlobalBlackboard.Locate(_name, _bb, out var varName);
            if (board == null) return null;
            var v = board.GetVariable(varName, varType);
            if (v == null && create) v = board.AddVariable(varName, varType);
            return v;
        }
    }

    [Serializable]
    public class BBParameter<T> : BBParameter
    {
        [SerializeField] private T _value;

        public BBParameter() { }
        public BBParameter(T value) { _value = value; }

        public override Type varType => typeof(T);

        public T value
        {
            get { var v = Resolve(false); return v != null ? Serial.Convert<T>(v.value) : _value; }
            set { var v = Resolve(true); if (v != null) v.value = value; else _value = value; }
        }

        public static implicit operator BBParameter<T>(T value) => new BBParameter<T>(value);
    }
}
