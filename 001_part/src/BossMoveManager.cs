/*
 * Moves the boss, or some of its pieces, toward a viewport point with one coroutine per config
 * kept in _moves, so a later call with the same config can replace or stop it. Starting a move
 * first stops any move already running for that config. The coroutine removes its own entry before
 * raising the config's OnFinishMove and then the caller's callback. Skipping only places the
 * transforms at the target and does not stop a running move.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Moves the boss, or the body pieces named in a piece config, to a viewport point over the
/// config's Duration, stepping on the fixed update as MoveToScreenPoint does.
/// </summary>
public class BossMoveManager : MonoBehaviour
{
    /// <summary>
    /// At most one running coroutine per config; StartMove, Stop and DoMove keep this map in step
    /// with the coroutines.
    /// </summary>
    private readonly Dictionary<BossMoveConfig, Coroutine> _moves = new Dictionary<BossMoveConfig, Coroutine>();

    private BossEnemy _boss;

    private void Awake()
    {
        // Looked up on the parents, so this component may sit on a child of the boss; Move and
        // SkipMove use it.
        _boss = GetComponentInParent<BossEnemy>();
    }

    public void Move(BossMoveConfig config, Action onFinish)
    {
        StartMove(config, new List<Transform> { _boss.transform }, onFinish);
    }

    public void StopMove(BossMoveConfig config)
    {
        Stop(config);
    }

    public void SkipMove(BossMoveConfig config)
    {
        PlaceAtTarget(config, new List<Transform> { _boss.transform });
    }

    public void MovePiece(BossPieceMoveConfig config, Action onFinish)
    {
        StartMove(config, GetPieces(config), onFinish);
    }

    public void StopMovePiece(BossPieceMoveConfig config)
    {
        Stop(config);
    }

    public void SkipMovePiece(BossPieceMoveConfig config)
    {
        PlaceAtTarget(config, GetPieces(config));
    }

    public void StopAllMovePieces()
    {
        // The keys are copied first because Stop removes entries from _moves during the loop.
        foreach (var config in _moves.Keys.OfType<BossPieceMoveConfig>().ToList())
        {
            Stop(config);
        }
    }

    private List<Transform> GetPieces(BossPieceMoveConfig config)
    {
        // Pieces are matched by GameObject name against Names, among the pieces of config.Boss
        // rather than _boss.
        return config.Boss.BossPieces.Where(x => config.Names.Contains(x.name)).Select(x => x.transform).ToList();
    }

    private void StartMove(BossMoveConfig config, List<Transform> movables, Action onFinish)
    {
        Stop(config);
        _moves[config] = StartCoroutine(DoMove(config, movables, onFinish));
    }

    private void Stop(BossMoveConfig config)
    {
        if (_moves.TryGetValue(config, out var coroutine))
        {
            StopCoroutine(coroutine);
            _moves.Remove(config);
        }
    }

    private IEnumerator DoMove(BossMoveConfig config, List<Transform> movables, Action onFinish)
    {
        // The target is taken once at the start; each transform keeps its own z, so only x and y
        // move.
        Vector3 target = Camera.main.ViewportToWorldPoint(config.ViewPortTargetPosition);
        var initialPoints = movables.Select(x => x.position).ToList();
        float curLerpTime = 0f;

        // At least one fixed step, so a zero Duration lands on the target a step later.
        do
        {
            yield return new WaitForFixedUpdate();
            curLerpTime += Time.fixedDeltaTime;

            for (int i = 0; i < movables.Count; i++)
            {
                // Lerp clamps its factor, so with Duration 1 and a 0.02 step the last step lands
                // exactly on the target.
                movables[i].position = Vector3.Lerp(initialPoints[i], target.WithZ(initialPoints[i].z), curLerpTime / config.Duration);
            }
        } while (curLerpTime < config.Duration);

        // Removed before the callbacks, so a callback that restarts this config keeps its new
        // entry.
        _moves.Remove(config);
        config.OnFinishMove?.Trigger();
        onFinish?.Invoke();
    }

    private void PlaceAtTarget(BossMoveConfig config, List<Transform> movables)
    {
        Vector3 target = Camera.main.ViewportToWorldPoint(config.ViewPortTargetPosition);

        foreach (var movable in movables)
        {
            movable.position = target.WithZ(movable.position.z);
        }
    }
}
