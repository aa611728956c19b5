// Stand-in for NodeCanvas.Framework graphs: nodes with stable UIDs, connections, start/update/stop, JSON serialize/deserialize.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace NodeCanvas.Framework
{
    public enum Status { Failure = 0, Success = 1, Running = 2, Resting = 3, Error = 4 }

    /// <summary>A graph of nodes (a plain object, owned and ticked by a component such as DialogueTreeController).</summary>
    public abstract class Graph
    {
        public enum UpdateMode { NormalUpdate = 0 }

        private readonly List<Node> _nodes = new List<Node>();
        private Action<bool> _onFinish;

        public List<Node> allNodes => _nodes;
        /// <summary>The start node (the first node added unless set).</summary>
        public Node primeNode { get; set; }
        public Component agent { get; private set; }
        public IBlackboard blackboard { get; private set; }
        public bool isRunning { get; private set; }

        /// <summary>Adds a node; its UID derives from its position and type, so a graph built the same way gets the same UIDs every run.</summary>
        public T AddNode<T>() where T : Node, new()
        {
            var node = new T();
            node.graph = this;
            for (var salt = 0; node.UID == null || _nodes.Exists(n => n.UID == node.UID); salt++)
            {
                var seed = Encoding.UTF8.GetBytes($"{_nodes.Count}:{typeof(T).FullName}:{salt}");
                node.UID = new Guid(MD5.HashData(seed)).ToString();
            }
            _nodes.Add(node);
            if (primeNode == null) primeNode = node;
            return node;
        }

        /// <summary>Adds a connection from → to; connection i of a node is its i-th out connection.</summary>
        public Connection ConnectNodes(Node from, Node to)
        {
            var c = new Connection(from, to);
            from.outConnections.Add(c);
            return c;
        }

        public void StartGraph(Component agent, IBlackboard blackboard, UpdateMode updateMode, Action<bool> callback = null)
        {
            if (isRunning) { Debug.LogWarning("NodeCanvas: graph is already running."); return; }
            UpdateReferences(agent, blackboard, true);
            _onFinish = callback;
            isRunning = true;
            OnGraphStarted();
        }

        /// <summary>One tick of a running graph.</summary>
        public void UpdateGraph()
        {
            if (isRunning) OnGraphUpdate();
        }

        public void Stop(bool success = true)
        {
            if (!isRunning) return;
            isRunning = false;
            OnGraphStoped(success);
            var done = _onFinish;
            _onFinish = null;
            done?.Invoke(success);
        }

        /// <summary>Sets agent and blackboard and binds every task and BBParameter field of every node (null parameters are created).</summary>
        public void UpdateReferences(Component newAgent, IBlackboard newBlackboard, bool force = false)
        {
            agent = newAgent;
            blackboard = newBlackboard;
            foreach (var n in _nodes) Serial.Bind(n, agent, blackboard);
        }

        protected virtual void OnGraphStarted() { }
        protected virtual void OnGraphUpdate() { }
        protected virtual void OnGraphStoped(bool success) { }

        /// <summary>JSON of the nodes' serialized fields and the connections; engine objects are written as indices into references.</summary>
        public string Serialize(List<UnityEngine.Object> references)
        {
            if (references == null) references = new List<UnityEngine.Object>();
            references.Clear();
            var connections = new JArray();
            foreach (var n in _nodes)
                foreach (var c in n.outConnections)
                    connections.Add(new JArray(n.UID, c.targetNode?.UID));
            var json = new JObject
            {
                ["primeNode"] = primeNode?.UID,
                ["nodes"] = JArray.FromObject(_nodes, Serial.Make(references)),
                ["connections"] = connections,
            };
            return json.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>The engine objects the graph references now, in the order Serialize indexes them.</summary>
        public List<UnityEngine.Object> GetSerializedReferencesData()
        {
            var refs = new List<UnityEngine.Object>();
            Serialize(refs);
            return refs;
        }

        /// <summary>Restores nodes and connections from JSON. Nodes whose UID exists keep their objects and get the saved field values.</summary>
        public bool Deserialize(string json, List<UnityEngine.Object> references, bool validate)
        {
            JObject data;
            List<Node> loaded;
            try
            {
                data = JObject.Parse(json);
                loaded = data["nodes"].ToObject<List<Node>>(Serial.Make(references));
            }
            catch (Exception e)
            {
                Debug.LogError("NodeCanvas: cannot deserialize graph: " + e.Message);
                return false;
            }
            var result = new List<Node>();
            foreach (var fresh in loaded)
            {
                if (fresh == null) continue;
                var live = _nodes.Find(n => n.UID == fresh.UID);
                if (live != null && live.GetType() == fresh.GetType())
                {
                    Serial.CopyInto(fresh, live);
                    result.Add(live);
                }
                else
                {
                    fresh.graph = this;
                    result.Add(fresh);
                }
            }
            foreach (var n in result) n.outConnections.Clear();
            if (data["connections"] is JArray links)
                foreach (var link in links)
                {
                    var from = result.Find(n => n.UID == (string)link[0]);
                    var to = result.Find(n => n.UID == (string)link[1]);
                    if (from != null && to != null) ConnectNodes(from, to);
                }
            _nodes.Clear();
            _nodes.AddRange(result);
            var prime = (string)data["primeNode"];
            primeNode = _nodes.Find(n => n.UID == prime) ?? (_nodes.Count > 0 ? _nodes[0] : null);
            UpdateReferences(agent, blackboard, true);
            return true;
        }
    }

    [Serializable]
    public abstract class Node
    {
        /// <summary>Editor hint: the list's items follow the node's child connections.</summary>
        [AttributeUsage(AttributeTargets.Field)]
        public class AutoSortWithChildrenConnectionsAttribute : Attribute { }

        [SerializeField] private string _UID;
        [NonSerialized] private Graph _graph;
        [NonSerialized] private readonly List<Connection> _outConnections = new List<Connection>();
        [NonSerialized] private Status _status = Status.Resting;
        [NonSerialized] internal int visit;

        public string UID { get => _UID; internal set => _UID = value; }
        public Graph graph { get => _graph; internal set => _graph = value; }
        public List<Connection> outConnections => _outConnections;
        public Status status { get => _status; set => _status = value; }
        public IBlackboard graphBlackboard => _graph?.blackboard;
        public virtual int maxOutConnections => 1;

        internal Status Execute(Component agent, IBlackboard bb) => OnExecute(agent, bb);

        protected virtual Status OnExecute(Component agent, IBlackboard bb) => Status.Success;

        protected Status Error(string message)
        {
            Debug.LogError($"{GetType().Name} ({UID}): {message}");
            status = Status.Error;
            return Status.Error;
        }

        /// <summary>Runs the routine on the graph's agent; it dies when the node is left or the graph stops.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var v = visit;
            return Coroutines.Run(_graph?.agent, routine, () => visit == v && _graph != null && _graph.isRunning);
        }
    }

    public class Connection
    {
        public Connection(Node source, Node target) { targetNode = target; }
        public Node targetNode { get; }
    }
}
