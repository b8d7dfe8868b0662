/*
 * Boss action that stops the scene's camera shake if a CameraShake object exists, then finishes.
 * It also finishes when none is found, and skipping before start stops the shake too.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "StopShakeCamera", menuName = "BossAction/Util/StopShakeCamera")]
public class BossStopCameraShakeAction : BossAction
{
    protected override IEnumerator ExecuteAction(BossEnemy boss)
    {
        StopShake();
        FinishAction();
        yield return null;
    }

    private void StopShake()
    {
        var shake = FindObjectOfType<CameraShake>();
        if (shake == null) return;

        shake.StopShake();
    }

    protected override bool SkipAction(BossEnemy boss)
    {
        if (!IsStarted)
        {
            StopShake();
        }
        
        FinishAction();
        return true;
    }
}
