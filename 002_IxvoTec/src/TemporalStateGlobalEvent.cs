using System.Collections;
using UnityEngine;

/// <summary>
/// A boolean state that switches itself off again after its duration; the timer runs on a
/// CoroutineHolder, since an asset cannot run coroutines itself.
/// </summary>
[CreateAssetMenu(fileName = "TemporalStateGlobalEvent", menuName = "GlobalEvent/CreateTemporalStateGlobalEvent")]
public class TemporalStateGlobalEvent : BooleanGlobalEvent
{
    [SerializeField] private float _duration = 5f;

    private CoroutineHolder _timer;

    protected override void Active()
    {
        if (_isActivate)
            return;
        base.Active();
        if (_timer == null)
        {
            _timer = new GameObject(name + "Timer").AddComponent<CoroutineHolder>();
            DontDestroyOnLoad(_timer.gameObject);
        }
        _timer.StartCoroutine(LapseRoutine());
    }

    protected override void Desactive()
    {
        base.Desactive();
        if (_timer != null)
            Destroy(_timer.gameObject);
        _timer = null;
    }

    private IEnumerator LapseRoutine()
    {
        yield return new WaitForSeconds(_duration);
        Desactive();
    }
}
