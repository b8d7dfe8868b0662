// Stand-in for FMOD Studio's Unity integration (FMOD is not available here): event instances that record whether
// they play, created by RuntimeManager, and the timeline playable pieces FMODEventTrack and FMODEventMixerBehaviour use.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace FMOD
{
    public enum RESULT
    {
        OK = 0,
        ERR_INVALID_HANDLE = 30
    }
}

namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    public enum PLAYBACK_STATE
    {
        PLAYING,
        SUSTAINING,
        STOPPED,
        STARTING,
        STOPPING
    }

    internal sealed class EventState
    {
        public string Path;
        public PLAYBACK_STATE State = PLAYBACK_STATE.STOPPED;
        public bool Released;
        public Transform AttachedTo;
    }

    public struct EventInstance
    {
        internal EventState _state;

        public bool isValid() => _state != null && !_state.Released;

        public RESULT start()
        {
            if (!isValid())
                return RESULT.ERR_INVALID_HANDLE;
            _state.State = PLAYBACK_STATE.PLAYING;
            return RESULT.OK;
        }

        /// <summary>
        /// The mode is ignored here, and the state becomes STOPPED at once, unlike FMOD, where
        /// ALLOWFADEOUT passes through STOPPING while the fade plays.
        /// </summary>
        public RESULT stop(STOP_MODE mode)
        {
            if (!isValid())
                return RESULT.ERR_INVALID_HANDLE;
            _state.State = PLAYBACK_STATE.STOPPED;
            return RESULT.OK;
        }

        /// <summary>
        /// The handle turns invalid at once, even while the event plays, unlike FMOD, which keeps a
        /// playing instance until it stops.
        /// </summary>
        public RESULT release()
        {
            if (_state != null)
                _state.Released = true;
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            state = _state?.State ?? PLAYBACK_STATE.STOPPED;
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT getPath(out string path)
        {
            path = _state?.Path;
            return RESULT.OK;
        }
    }
}

namespace FMODUnity
{
    using FMOD.Studio;

    public static class RuntimeManager
    {
        private static readonly List<EventInstance> _created = new List<EventInstance>();

        /// <summary>Every instance created so far (stand-in data for the host).</summary>
        public static IReadOnlyList<EventInstance> CreatedInstances => _created;

        /// <summary>
        /// Any path gives an instance in this stub, unlike FMODUnity, which throws
        /// EventNotFoundException for an unknown event.
        /// </summary>
        public static EventInstance CreateInstance(string path)
        {
            var instance = new EventInstance { _state = new EventState { Path = path } };
            _created.Add(instance);
            return instance;
        }

        /// <summary>Records the transform the instance follows (no 3D audio here).</summary>
        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Rigidbody2D rigidBody2D)
        {
            if (instance._state != null)
                instance._state.AttachedTo = transform;
        }
    }
}

/// <summary>A timeline clip that plays an FMOD event while the timeline is inside it.</summary>
public class FMODEventPlayable : PlayableAsset
{
    public string eventName;

    public GameObject TrackTargetObject { get; set; }

    public TimelineClip OwningClip { get; set; }

    public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
    {
        var playable = ScriptPlayable<FMODEventPlayableBehavior>.Create(graph);
        var behaviour = playable.GetBehaviour();
        behaviour.eventName = eventName;
        behaviour.TrackTargetObject = TrackTargetObject;
        behaviour.OwningClip = OwningClip;
        return playable;
    }
}

public class FMODEventPlayableBehavior : PlayableBehaviour
{
    public string eventName;
    public GameObject TrackTargetObject;
    public TimelineClip OwningClip;

    private FMOD.Studio.EventInstance _instance;
    private bool _playing;

    /// <summary>Starts the event when the time enters the clip and stops it when the time leaves.</summary>
    public void UpdateBehaviour(float time)
    {
        bool inside = OwningClip != null && time >= OwningClip.start && time < OwningClip.end;
        if (inside && !_playing)
        {
            _instance = FMODUnity.RuntimeManager.CreateInstance(eventName);
            _instance.start();
            _playing = true;
        }
        else if (!inside && _playing)
        {
            _instance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            _instance.release();
            _playing = false;
        }
    }
}
