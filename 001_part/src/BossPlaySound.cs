/*
 * Boss action that initializes each configured sound event, waits one frame, plays them all and
 * finishes. Skipping before start plays them without the initialization step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "PlaySound", menuName = "BossAction/Util/PlaySound")]
public class BossPlaySound : BossAction
{
    public List<PlaySoundConfig> SoundEvents = new List<PlaySoundConfig>();

    protected override IEnumerator ExecuteAction(BossEnemy boss)
    {
        foreach (var soundEvent in SoundEvents)
        {
            soundEvent.Initialize(null);
        }
        
        yield return null;
        
        PlaySound();

        FinishAction();
    }

    private void PlaySound()
    {
        foreach (var soundEvent in SoundEvents)
        {
            // Each play is wrapped so that an exception from one sound is logged and the remaining
            // sounds still play; null entries are passed over by the null-conditional call.
            try
            {
                soundEvent?.Play();
            }
            catch (System.Exception exception)
            {
                Debug.LogError(exception);
            }
        }
    }

    protected override bool SkipAction(BossEnemy boss)
    {
        if (!IsStarted)
        {
            PlaySound();
        }
        
        FinishAction();
        return true;
    }
}
