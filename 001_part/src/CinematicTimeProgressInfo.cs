/*
 * Timeline entry that spawns a cinematic prefab when started and ties the two endings together.
 * The cinematic's finish triggers OnEnd unless the entry has already executed, and OnEnd
 * force-finishes the cinematic if it is still running.
 */
using UnityEngine;

[System.Serializable]
public class CinematicTimeProgressInfo : GameTimeProgressExecution
{
    [SerializeField] private CinematicObject _cinematicPrefab = null;

    protected override void OnEnable()
    {
        base.OnEnable();
        CanResizibleInTimeline = false;
        BlockTime = true;
        OnStart.Register(CreateCinematic);
    }

    /// <summary>
    /// The entry's length is the prefab's estimated cinematic duration, or 0 when no prefab is set.
    /// </summary>
    public override float GetDuration()
    {
        if (_cinematicPrefab == null) return 0f;
        return _cinematicPrefab.GetCinematicDuration();
    }

    public override string GetName()
    {
        if (_cinematicPrefab == null) return "undefined";
        return _cinematicPrefab.name;
    }

    private void CreateCinematic()
    {

        CinematicObject cinematic = Object.Instantiate(_cinematicPrefab);
        cinematic.OnFinishCinematic.Register(OnFinishCinematic);
        OnEnd.Register(() => TryForceFinishCinematic(cinematic));
    }
    private void TryForceFinishCinematic(CinematicObject cinematic)
    {
        if (cinematic != null && cinematic.gameObject != null && cinematic.isActiveAndEnabled && !cinematic.IsDestroying)
            cinematic.ForceFinishCinematic();
    }

    private void OnFinishCinematic()
    {
        if (!_executed)
            OnEnd.Trigger();
    }
}
