/*
 * Timeline mixer that each frame reads the root playable's current time and passes it to every
 * input's FMODEventPlayableBehavior through UpdateBehaviour.
 */
using UnityEngine.Playables;

public class FMODEventMixerBehaviour : PlayableBehaviour
{
   public override void ProcessFrame (Playable playable, FrameData info, object playerData)
   {
      var count = playable.GetInputCount ();
      var director = playable.GetGraph ().GetRootPlayable (0);
      var runningTime = (float) director.GetTime ();

      for (var i = 0; i < count; i++)
      {
         // Inputs must be of this script playable type; the cast throws otherwise.
         var playableInput = (ScriptPlayable<FMODEventPlayableBehavior>) playable.GetInput (i);
         var inputPlayableBehavior = playableInput.GetBehaviour ();

         inputPlayableBehavior.UpdateBehaviour (runningTime);
      }
   }

}
