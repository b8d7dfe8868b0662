// Stand-in for UnityEngine.Animator and its controller types (Unity is not available here): a parameter store and
// a current state that plays for its clip's length; no transitions run (the controller's graph is asset data).
// The host describes a controller by its clips (each clip is a state of the base layer), parameters and layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;

        public bool isLooping { get; set; }

        public float frameRate { get; set; } = 60f;
    }

    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }

        public AnimatorControllerParameterType type { get; set; }

        public int nameHash => Animator.StringToHash(name);
    }

    public class RuntimeAnimatorController : Object
    {
        [SerializeField] private AnimationClip[] m_Clips = new AnimationClip[0];

        /// <summary>The clips of the base layer; each is a state of the same name (the first is the default state).</summary>
        public virtual AnimationClip[] animationClips
        {
            get => m_Clips;
            set => m_Clips = value ?? new AnimationClip[0];
        }

        /// <summary>Stand-in data: the parameters the controller declares.</summary>
        public List<AnimatorControllerParameter> Parameters { get; } = new List<AnimatorControllerParameter>();

        /// <summary>Stand-in data: the layer names (the base layer is index 0).</summary>
        public List<string> Layers { get; } = new List<string> { "Base Layer" };
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private readonly Dictionary<string, AnimationClip> _overrides = new Dictionary<string, AnimationClip>();

        public AnimatorOverrideController()
        {
        }

        public AnimatorOverrideController(RuntimeAnimatorController controller)
        {
            runtimeAnimatorController = controller;
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public AnimationClip this[string name]
        {
            get => _overrides.TryGetValue(name, out var c) ? c : null;
            set => _overrides[name] = value;
        }

        public override AnimationClip[] animationClips
        {
            get => runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : base.animationClips;
            set => base.animationClips = value;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string _name;

        public int fullPathHash { get; internal set; }

        public int shortNameHash { get; internal set; }

        public int nameHash => fullPathHash;

        public float normalizedTime { get; internal set; }

        public float length { get; internal set; }

        public float speed { get; internal set; }

        /// <summary>
        /// Always 1 in this stub, whereas Unity gives the value of the state's speed multiplier
        /// parameter.
        /// </summary>
        public float speedMultiplier => 1f;

        public bool loop { get; internal set; }

        public int tagHash => 0;

        public bool IsName(string name)
        {
            if (_name == null)
                return false;
            int hash = Animator.StringToHash(name);
            return hash == fullPathHash || hash == shortNameHash;
        }

        /// <summary>
        /// The tag hash is fixed at 0 and this always returns false, so no state ever matches a tag
        /// here; Unity compares against the tag set on the state.
        /// </summary>
        public bool IsTag(string tag) => false;
    }

    public enum AnimatorUpdateMode
    {
        Normal,
        AnimatePhysics,
        UnscaledTime
    }

    public enum AnimatorCullingMode
    {
        AlwaysAnimate,
        CullUpdateTransforms,
        CullCompletely
    }

    public class Animator : Behaviour, IFrameTick
    {
        [SerializeField] private RuntimeAnimatorController m_Controller;
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private readonly Dictionary<int, float> _layerWeights = new Dictionary<int, float>();
        private string _state;
        private float _normalizedTime;

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name ?? "")
                    hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set
            {
                m_Controller = value;
                _state = null;
            }
        }

        public float speed { get; set; } = 1f;

        public AnimatorUpdateMode updateMode { get; set; }

        public AnimatorCullingMode cullingMode { get; set; }

        public bool applyRootMotion { get; set; }

        public bool keepAnimatorControllerStateOnDisable { get; set; }

        public bool isInitialized => m_Controller != null;

        public int layerCount => m_Controller != null ? m_Controller.Layers.Count : 0;

        public AnimatorControllerParameter[] parameters => m_Controller != null ? m_Controller.Parameters.ToArray() : new AnimatorControllerParameter[0];

        public int parameterCount => parameters.Length;

        public AnimatorControllerParameter GetParameter(int index) => parameters[index];

        private AnimationClip Clip(string state) => m_Controller?.animationClips.FirstOrDefault(c => c != null && c.name == state);

        private string CurrentState
        {
            get
            {
                if (_state == null && m_Controller != null && m_Controller.animationClips.Length > 0)
                {
                    _state = m_Controller.animationClips[0].name;
                    _normalizedTime = 0f;
                }
                return _state;
            }
        }

        /// <summary>
        /// The layer index is ignored, so every layer reports the single base-layer state, whereas
        /// Unity keeps a separate current state for each layer.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var state = CurrentState;
            if (state == null)
                return new AnimatorStateInfo();
            var clip = Clip(state);
            return new AnimatorStateInfo
            {
                _name = state,
                fullPathHash = StringToHash("Base Layer." + state),
                shortNameHash = StringToHash(state),
                normalizedTime = _normalizedTime,
                length = clip != null ? clip.length : 1f,
                speed = speed,
                loop = clip != null && clip.isLooping
            };
        }

        public bool HasState(int layerIndex, int stateID)
            => m_Controller != null && m_Controller.animationClips.Any(c => c != null && (StringToHash(c.name) == stateID || StringToHash("Base Layer." + c.name) == stateID));

        public void Play(string stateName) => Play(stateName, -1, 0f);

        public void Play(string stateName, int layer) => Play(stateName, layer, 0f);

        public void Play(string stateName, int layer, float normalizedTime)
        {
            var name = stateName.StartsWith("Base Layer.") ? stateName.Substring("Base Layer.".Length) : stateName;
            if (Clip(name) == null)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found");
                return;
            }
            _state = name;
            _normalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
        {
            var clip = m_Controller?.animationClips.FirstOrDefault(c => c != null && (StringToHash(c.name) == stateNameHash || StringToHash("Base Layer." + c.name) == stateNameHash));
            if (clip != null)
                Play(clip.name, layer, normalizedTime);
        }

        /// <summary>
        /// Jumps straight to the state as Play does and ignores the transition duration, whereas
        /// Unity blends from the current state over that duration.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = 0f)
            => Play(stateName, layer, normalizedTimeOffset);

        public void Rebind()
        {
            _state = null;
            _values.Clear();
        }

        public void Update(float deltaTime) => Advance(deltaTime);

        public int GetLayerIndex(string layerName) => m_Controller != null ? m_Controller.Layers.IndexOf(layerName) : -1;

        public string GetLayerName(int layerIndex) => m_Controller?.Layers[layerIndex];

        public void SetLayerWeight(int layerIndex, float weight) => _layerWeights[layerIndex] = weight;

        public float GetLayerWeight(int layerIndex) => _layerWeights.TryGetValue(layerIndex, out var w) ? w : layerIndex == 0 ? 1f : 0f;

        private T Get<T>(string name) => _values.TryGetValue(name, out var v) && v is T t ? t : default;

        /// <summary>
        /// Any name is stored, whether or not the controller declares it, and a getter of another
        /// type reads the default value; Unity warns when the parameter does not exist.
        /// </summary>
        public void SetBool(string name, bool value) => _values[name] = value;

        public void SetBool(int id, bool value) => SetBool(NameOf(id), value);

        public bool GetBool(string name) => Get<bool>(name);

        public bool GetBool(int id) => GetBool(NameOf(id));

        public void SetFloat(string name, float value) => _values[name] = value;

        public void SetFloat(int id, float value) => SetFloat(NameOf(id), value);

        public float GetFloat(string name) => Get<float>(name);

        public float GetFloat(int id) => GetFloat(NameOf(id));

        public void SetInteger(string name, int value) => _values[name] = value;

        public void SetInteger(int id, int value) => SetInteger(NameOf(id), value);

        public int GetInteger(string name) => Get<int>(name);

        public int GetInteger(int id) => GetInteger(NameOf(id));

        /// <summary>
        /// A trigger here stays true until ResetTrigger or Rebind, because no transition ever
        /// consumes it; in Unity a transition that fires on the trigger resets it.
        /// </summary>
        public void SetTrigger(string name) => _values[name] = true;

        public void SetTrigger(int id) => SetTrigger(NameOf(id));

        public void ResetTrigger(string name) => _values[name] = false;

        public void ResetTrigger(int id) => ResetTrigger(NameOf(id));

        private string NameOf(int id)
            => _values.Keys.Concat(parameters.Select(p => p.name)).FirstOrDefault(k => StringToHash(k) == id) ?? id.ToString();

        void IFrameTick.Tick()
        {
            if (enabled && gameObject.activeInHierarchy)
                Advance(updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
        }

        private void Advance(float deltaTime)
        {
            var state = CurrentState;
            if (state == null)
                return;
            var clip = Clip(state);
            float length = clip != null && clip.length > 0f ? clip.length : 1f;
            _normalizedTime += deltaTime * speed / length;
        }
    }

    public class AnimationEvent
    {
        public string functionName { get; set; }

        public string stringParameter { get; set; }

        public int intParameter { get; set; }

        public float floatParameter { get; set; }

        public float time { get; set; }
    }
}
