/*
 * Boss action that starts a camera shake with the configured amplitude, duration and time scale.
 * It completes when the shake invokes its callback, or at once when no CameraShake exists in the
 * scene.
 */
using System.Collections;
using UnityEngine;

[CreateAssetMenu(fileName = "ShakeCamera", menuName = "BossAction/Util/ShakeCamera")]
public class BossCameraShakeAction : BossAction
{
    [SerializeField] 
    protected float _shakeAmplitude = 0.02f;
    [SerializeField] 
    protected float _duration = Mathf.Infinity;
    [SerializeField] 
    protected float _timeScale = 1f;

    protected override IEnumerator ExecuteAction(BossEnemy boss)
    {
        Shake();
        yield return null;
    }

    private void Shake()
    {
        var shake = FindObjectOfType<CameraShake>();
        if (shake == null)
        {
            FinishAction();
            return;
        };

        // FinishAction is handed over as the callback, so when this action completes depends on
        // CameraShake invoking it.
        CameraShake.Shake(_shakeAmplitude, _duration, FinishAction, _timeScale);
    }

    protected override bool SkipAction(BossEnemy boss)
    {
        if (!IsStarted)
        {
            var shake = FindObjectOfType<CameraShake>();
            if (shake != null)
            {
                // Skipping starts the shake with no callback; FinishAction is called directly
                // below instead.
                CameraShake.Shake(_shakeAmplitude, _duration, null, _timeScale);
            }
        }
        
        FinishAction();
        return true;
    }
}
