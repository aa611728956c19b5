// Stand-in for NodeCanvas.DialogueTrees: DialogueTree, DTNode, ActionNode and the DialogueTreeController component.
using System;
using System.Collections.Generic;
using NodeCanvas.Framework;
using UnityEngine;

namespace NodeCanvas.DialogueTrees
{
    /// <summary>A dialogue graph: one current node at a time; nodes move on with Continue(i).</summary>
    public class DialogueTree : Graph
    {
        public static event Action<SubtitlesRequestInfo> OnSubtitlesRequest;
        public static event Action<MultipleChoiceRequestInfo> OnMultipleChoiceRequest;
        public static event Action<DialogueTree> OnDialogueStarted;
        public static event Action<DialogueTree> OnDialogueFinished;

        /// <summary>The running tree (null when none).</summary>
        public static DialogueTree currentDialogue { get; private set; }

        static DialogueTree()
        {
            Player.Resetting += () =>
            {
                OnSubtitlesRequest = null;
                OnMultipleChoiceRequest = null;
                OnDialogueStarted = null;
                OnDialogueFinished = null;
                currentDialogue = null;
            };
        }

        public static void RequestSubtitles(SubtitlesRequestInfo info)
        {
            if (OnSubtitlesRequest != null) OnSubtitlesRequest(info);
            else Debug.LogWarning("DialogueTree: a subtitle request has no subscribers.");
        }

        public static void RequestMultipleChoices(MultipleChoiceRequestInfo info)
        {
            if (OnMultipleChoiceRequest != null) OnMultipleChoiceRequest(info);
            else Debug.LogWarning("DialogueTree: a multiple choice request has no subscribers.");
        }

        private readonly Dictionary<string, IDialogueActor> _actors = new Dictionary<string, IDialogueActor>();
        private SelfActor _self;

        public DTNode currentNode { get; set; }

        /// <summary>UID of the last entered node; null once the tree ends.</summary>
        public string LastEnteredNodeName { get; private set; }

        /// <summary>Names an actor for DTNode.actorName.</summary>
        public void SetActorReference(string name, IDialogueActor actor) => _actors[name ?? ""] = actor;

        /// <summary>The actor named so (empty or unknown: the agent's own DialogueActor, else the agent itself).</summary>
        internal IDialogueActor ResolveActor(string name)
        {
            var actor = ActorByName(name);
            if (actor != null || agent == null) return actor;
            var own = agent.GetComponent<DialogueActor>();
            if (own != null) return own;
            if (_self == null || _self.agent != agent) _self = new SelfActor(agent);
            return _self;
        }

        internal IDialogueActor ActorByName(string name)
        {
            if (string.IsNullOrEmpty(name) || !_actors.TryGetValue(name, out var a)) return null;
            return a is UnityEngine.Object o && o == null ? null : a;
        }

        /// <summary>Makes node current. On a running tree it executes it; on a stopped one it only records it (StartGraph resumes there).</summary>
        public void EnterNode(DTNode node)
        {
            if (node == null) { Stop(true); return; }
            var previous = currentNode;
            if (previous != null)
            {
                previous.visit++;
                (previous as ActionNode)?.Interrupt();
            }
            currentNode = node;
            LastEnteredNodeName = node.UID;
            if (!isRunning) return;
            node.visit++;
            node.status = Status.Running;
            var result = node.Execute(agent, blackboard);
            if (currentNode != node || !isRunning) return;
            if (result == Status.Error) Stop(false);
        }

        /// <summary>Leaves the current node through its out connection index; none (or out of range) ends the tree.</summary>
        public void Continue(int index = 0)
        {
            if (!isRunning) return;
            var node = currentNode;
            if (node == null || index < 0 || index >= node.outConnections.Count) { Stop(true); return; }
            EnterNode(node.outConnections[index].targetNode as DTNode);
        }

        protected override void OnGraphStarted()
        {
            currentDialogue = this;
            OnDialogueStarted?.Invoke(this);
            if (!isRunning) return;
            var start = currentNode ?? primeNode as DTNode;
            if (start == null) { Debug.LogWarning("DialogueTree: no start node."); Stop(true); return; }
            EnterNode(start);
        }

        protected override void OnGraphUpdate()
        {
            (currentNode as ActionNode)?.Tick();
        }

        protected override void OnGraphStoped(bool success)
        {
            var node = currentNode;
            if (node != null)
            {
                node.visit++;
                (node as ActionNode)?.Interrupt();
                if (node.status == Status.Running) node.status = Status.Resting;
            }
            currentNode = null;
            LastEnteredNodeName = null;
            if (currentDialogue == this) currentDialogue = null;
            OnDialogueFinished?.Invoke(this);
        }

        class SelfActor : IDialogueActor
        {
            public readonly Component agent;
            public SelfActor(Component agent) { this.agent = agent; }
            public string name => agent.gameObject.name;
            public Transform transform => agent.transform;
        }
    }

    [Serializable]
    public abstract class DTNode : Node
    {
        [SerializeField] private string _actorName;

        /// <summary>Name given to SetActorReference; empty or unknown = the agent's own actor.</summary>
        public string actorName { get => _actorName; set => _actorName = value; }
        public DialogueTree DLGTree => graph as DialogueTree;
        public IDialogueActor finalActor => DLGTree?.ResolveActor(_actorName);
        public virtual bool requireActorSelection => false;
    }

    /// <summary>Runs its ActionTask: OnExecute on entry, OnUpdate on each later frame until EndAction, then connection 0.</summary>
    [Serializable]
    public class ActionNode : DTNode
    {
        [SerializeField] private ActionTask _action;
        [NonSerialized] private int _enterFrame;

        public ActionTask action { get => _action; set => _action = value; }

        protected override Status OnExecute(Component agent, IBlackboard bb)
        {
            if (_action == null)
            {
                status = Status.Success;
                DLGTree.Continue(0);
                return Status.Success;
            }
            _enterFrame = Time.frameCount;
            _action.Execute(agent, bb, OnActionEnd);
            return status;
        }

        void OnActionEnd(bool success)
        {
            status = success ? Status.Success : Status.Failure;
            var tree = DLGTree;
            if (tree != null && tree.isRunning && tree.currentNode == this) tree.Continue(0);
        }

        internal void Tick()
        {
            if (_action != null && _action.isRunning && Time.frameCount != _enterFrame) _action.Tick();
        }

        internal void Interrupt() => _action?.Interrupt();
    }

    /// <summary>Owns a dialogue graph on a GameObject; ticks it every frame while it runs.</summary>
    public class DialogueTreeController : MonoBehaviour
    {
        private Graph _graph;

        public Graph graph { get => _graph; set => _graph = value; }
        /// <summary>The Blackboard on this GameObject.</summary>
        public IBlackboard blackboard => GetComponent<Blackboard>();
        public bool isRunning => _graph != null && _graph.isRunning;

        /// <summary>Starts the tree at its start node (the first node runs now).</summary>
        public void StartDialogue()
        {
            if (_graph == null) { Debug.LogWarning($"DialogueTreeController '{name}': no graph."); return; }
            if (_graph.isRunning) return;
            if (_graph is DialogueTree tree) tree.currentNode = null;
            _graph.StartGraph(this, blackboard, Graph.UpdateMode.NormalUpdate);
        }

        public void StopDialogue() => _graph?.Stop(true);

        /// <summary>One tick of the graph.</summary>
        public void UpdateBehaviour() => _graph?.UpdateGraph();

        void Update()
        {
            if (isRunning) _graph.UpdateGraph();
        }

        void OnDisable()
        {
            if (isRunning && _graph.agent == this) _graph.Stop(true);
        }
    }
}
