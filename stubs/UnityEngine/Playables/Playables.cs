// Stand-in for UnityEngine.Playables and UnityEngine.Timeline (Unity's Timeline package is not available here): a small
// playable graph whose Evaluate advances the root's time and runs ProcessFrame on its script playables, a director
// that holds bindings, and tracks with clips.
using System;
using System.Collections.Generic;
using UnityEngine.Timeline;

namespace UnityEngine.Playables
{
    public struct FrameData
    {
        public float deltaTime { get; internal set; }

        /// <summary>
        /// Fixed at 1 in this stub, whereas in Unity it is the weight the playable is evaluated
        /// with, which depends on the weights set on its connections.
        /// </summary>
        public float weight => 1f;
    }

    public interface IPlayableBehaviour
    {
        void ProcessFrame(Playable playable, FrameData info, object playerData);
    }

    public abstract class PlayableBehaviour : IPlayableBehaviour
    {
        public virtual void OnGraphStart(Playable playable)
        {
        }

        public virtual void OnBehaviourPlay(Playable playable, FrameData info)
        {
        }

        public virtual void PrepareFrame(Playable playable, FrameData info)
        {
        }

        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
        }
    }

    internal sealed class PlayableNode
    {
        public PlayableGraph Graph;
        public readonly List<PlayableNode> Inputs = new List<PlayableNode>();
        public PlayableNode Output;
        public double Time;
        public PlayableBehaviour Behaviour;
    }

    public struct Playable
    {
        internal PlayableNode _node;

        public static Playable Null => new Playable();

        public static Playable Create(PlayableGraph graph, int inputCount = 0) => new Playable { _node = graph.NewNode(inputCount, null) };

        public bool IsValid() => _node != null;

        public int GetInputCount() => _node.Inputs.Count;

        public Playable GetInput(int inputPort) => new Playable { _node = _node.Inputs[inputPort] };

        public PlayableGraph GetGraph() => _node.Graph;

        public double GetTime() => _node.Time;

        public void SetTime(double value) => _node.Time = value;

        public void SetInputCount(int value)
        {
            while (_node.Inputs.Count < value)
                _node.Inputs.Add(null);
        }
    }

    public struct ScriptPlayable<T> where T : class, IPlayableBehaviour, new()
    {
        private PlayableNode _node;

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0)
            => new ScriptPlayable<T> { _node = graph.NewNode(inputCount, new T() as PlayableBehaviour) };

        public T GetBehaviour() => _node.Behaviour as T;

        public static implicit operator Playable(ScriptPlayable<T> playable) => new Playable { _node = playable._node };

        public static explicit operator ScriptPlayable<T>(Playable playable) => new ScriptPlayable<T> { _node = playable._node };
    }

    public class PlayableGraph
    {
        private readonly List<PlayableNode> _nodes = new List<PlayableNode>();

        public static PlayableGraph Create() => new PlayableGraph();

        /// <summary>
        /// The name is ignored here, while Unity gives the graph that name.
        /// </summary>
        public static PlayableGraph Create(string name) => new PlayableGraph();

        internal PlayableNode NewNode(int inputCount, PlayableBehaviour behaviour)
        {
            var node = new PlayableNode { Graph = this, Behaviour = behaviour };
            for (int i = 0; i < inputCount; i++)
                node.Inputs.Add(null);
            _nodes.Add(node);
            return node;
        }

        /// <summary>
        /// sourceOutputPort is ignored here, while Unity connects from that output port of the
        /// source.
        /// </summary>
        public bool Connect(Playable source, int sourceOutputPort, Playable destination, int destinationInputPort)
        {
            destination.SetInputCount(destinationInputPort + 1);
            destination._node.Inputs[destinationInputPort] = source._node;
            source._node.Output = destination._node;
            return true;
        }

        public int GetRootPlayableCount() => _nodes.FindAll(n => n.Output == null).Count;

        public Playable GetRootPlayable(int index) => new Playable { _node = _nodes.FindAll(n => n.Output == null)[index] };

        /// <summary>Advances the roots' time, then runs ProcessFrame from each root down through its inputs.</summary>
        public void Evaluate(float deltaTime = 0f)
        {
            var info = new FrameData { deltaTime = deltaTime };
            foreach (var root in _nodes.FindAll(n => n.Output == null))
            {
                root.Time += deltaTime;
                Process(root, info);
            }
        }

        /// <summary>
        /// ProcessFrame is the only callback here, run on inputs before their parent and always
        /// with null player data; unlike Unity, this stub never calls OnGraphStart, OnBehaviourPlay
        /// or PrepareFrame, and no output binding reaches playerData.
        /// </summary>
        private static void Process(PlayableNode node, FrameData info)
        {
            foreach (var input in node.Inputs)
            {
                if (input != null)
                    Process(input, info);
            }
            node.Behaviour?.ProcessFrame(new Playable { _node = node }, info, null);
        }

        public void Destroy() => _nodes.Clear();
    }

    public interface IPlayableAsset
    {
        Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }

    public abstract class PlayableAsset : ScriptableObject, IPlayableAsset
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);

        public virtual double duration => 1d;
    }

    public class PlayableDirector : Behaviour
    {
        private readonly Dictionary<Object, Object> _bindings = new Dictionary<Object, Object>();

        public PlayableAsset playableAsset { get; set; }

        public double time { get; set; }

        public void SetGenericBinding(Object key, Object value) => _bindings[key] = value;

        public Object GetGenericBinding(Object key) => key != null && _bindings.TryGetValue(key, out var v) ? v : null;

        /// <summary>
        /// Play and Stop do nothing here and time is a plain value, while in Unity they start and
        /// stop the director's timeline graph.
        /// </summary>
        public void Play()
        {
        }

        public void Stop()
        {
        }
    }
}

namespace UnityEngine.Timeline
{
    using UnityEngine.Playables;

    public class TimelineClip
    {
        public Object asset { get; set; }

        public double start { get; set; }

        public double duration { get; set; } = 1d;

        public double end => start + duration;

        public string displayName { get; set; }
    }

    public abstract class TrackAsset : PlayableAsset
    {
        private readonly List<TimelineClip> _clips = new List<TimelineClip>();

        public IEnumerable<TimelineClip> GetClips() => _clips;

        public TimelineClip CreateClip<T>() where T : ScriptableObject, IPlayableAsset
        {
            var clip = new TimelineClip { asset = ScriptableObject.CreateInstance<T>(), displayName = typeof(T).Name };
            _clips.Add(clip);
            return clip;
        }

        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount) => Playable.Create(graph, inputCount);

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner) => Playable.Create(graph);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackColorAttribute : Attribute
    {
        public TrackColorAttribute(float r, float g, float b)
        {
            color = new Color(r, g, b);
        }

        public Color color { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        public TrackClipTypeAttribute(Type clipClass)
        {
            inspectedType = clipClass;
        }

        public Type inspectedType { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackBindingTypeAttribute : Attribute
    {
        public TrackBindingTypeAttribute(Type type)
        {
            this.type = type;
        }

        public Type type { get; }
    }
}
