/*
 * Each LateUpdate while running, tests every target against the view field inherited from
 * ViewFieldBehaviour. It raises an enter or exit event when a target crosses the field's edge.
 * _viewTargetsList holds the targets currently inside, so events fire only on changes and not
 * every frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class ViewTargetBehaviour : ViewFieldBehaviour
{

    [SerializeField]
    private bool _initOnStart = true;
    [SerializeField]
    private TransformGameEvent _onEnterViewEvent;
    [SerializeField]
    private TransformGameEvent _onExitViewEvent;
    [SerializeField, ReadOnly]
    private bool _stoped;
    [SerializeField]
    private List<Transform> _targets;


    private List<Transform> _viewTargetsList = new List<Transform>(); //objetos que estão atualmente dentro do campo de visão


    private void Start()
    {
        _stoped = !_initOnStart;
    }



    private void LateUpdate()
    {
        // Nothing is checked while stopped, without targets, with a radius of zero or less, or,
        // when the angle is used, with an angle of zero or less.
        if (_stoped || _targets == null || _targets.Count == 0 || _viewRadius <= 0 || (_useViewAngle && _viewAngle <= 0)) return;
        CheckTargetsLogic();
    }

    private void CheckTargetsLogic()
    {
        // Walking backward lets an event listener remove the current target without shifting the
        // targets still to be visited.
        for (int i = _targets.Count - 1; i >= 0; i--)
        {
            Transform tg = _targets[i];
            bool insideView = CheckIsInsideViewField(tg);
            if (_viewTargetsList.Contains(tg))
            {
                if (!insideView) TargetExitFieldOfView(tg);
            }
            else
            {
                if (insideView) TargetEnterFieldOfView(tg);
            }
        }
    }

    private void TargetExitFieldOfView(Transform target)
    {
        _viewTargetsList.Remove(target);
        _onExitViewEvent.Setup(target);
        _onExitViewEvent.Trigger();
    }

    private void TargetEnterFieldOfView(Transform target)
    {
        _viewTargetsList.Add(target);
        _onEnterViewEvent.Setup(target);
        _onEnterViewEvent.Trigger();
    }

    public void AddTarget(Transform target)
    {
        _targets.Add(target);
    }
    /// <summary>
    /// Removing a target sends no exit event.
    /// </summary>
    public void RemoveTarget(Transform target)
    {
        if (_targets.Contains(target)) _targets.Remove(target);
        if (_viewTargetsList.Contains(target)) _viewTargetsList.Remove(target);
    }
    public void RemoveAllTargets()
    {
        _targets.Clear();
        _viewTargetsList.Clear();
    }


    [InspectorButton()]
    public void StartView()
    {
        // Clearing the inside set without exit events makes every target already in view fire
        // enter again on the next check.
        _stoped = false;
        _viewTargetsList.Clear();
    }

    [InspectorButton()]
    public void StopView()
    {
        // Stopping also forgets which targets were inside, without raising exit events.
        _stoped = true;
        _viewTargetsList.Clear();
    }

    public bool IsStoped()
    {
        return _stoped;
    }
}
