/*
 * Timeline track whose clips are FMODEventPlayable assets bound to a GameObject. When the graph
 * builds the mixer, each such clip asset receives the bound object and its own clip before the
 * FMODEventMixerBehaviour playable is created.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

[TrackColor (0.066f, 0.134f, 0.244f)]
[TrackClipType (typeof (FMODEventPlayable))]
[TrackBindingType (typeof (GameObject))]
public class FMODEventTrack : TrackAsset
{
   public override Playable CreateTrackMixer (PlayableGraph graph, GameObject go, int inputCount)
   {
      var trackBinding = go.GetComponent<PlayableDirector> ().GetGenericBinding (this) as GameObject;
      foreach (var clip in GetClips ())
      {
         var playableAsset = clip.asset as FMODEventPlayable;
         if (playableAsset)
         {
            playableAsset.TrackTargetObject = trackBinding;
            playableAsset.OwningClip = clip;
         }
      }

      return ScriptPlayable<FMODEventMixerBehaviour>.Create (graph, inputCount);
   }
}
