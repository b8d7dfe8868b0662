/*
 * Plays named sequences of moves that carry the transform to points given in the main camera's
 * viewport coordinates. StartMoveLogic looks up a config by key and runs its moves one after
 * another in a coroutine. Each move interpolates linearly over its Duration on fixed steps and
 * then raises its OnFinishMove event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MoveToScreenPoint : MonoBehaviour
{
    [System.Serializable]
    public class MoveToScreenPointConfig
    {
        public string Key;
        public List<MoveConfig> Moves;
    }

    [System.Serializable]
    public class MoveConfig
    {
        public float Duration;
        public Vector2 ViewPortTargetPosition;
        public VoidGameEvent OnFinishMove;
    }

    [SerializeField] private List<MoveToScreenPointConfig> _configs;

    public void StartMoveLogic(string customMoveConfigKey)
    {
        if (enabled == false) { return; }

        if (TryGetMoveToScreenPointConfigByKey(customMoveConfigKey, out var configToStartLogic))
        {
            StartCoroutine("DoMoveByMoveConfig", configToStartLogic);
        }
    }

    private bool TryGetMoveToScreenPointConfigByKey(string key, out MoveToScreenPointConfig moveConfig)
    {
        moveConfig = null;
        // Find returns the first entry with a matching key, so later duplicates are never used. A
        // missing key or an empty move list only logs an error.
        MoveToScreenPointConfig moveToScreenPointInfo = _configs.Find(x => x.Key.Equals(key));

        if ((moveToScreenPointInfo != null) && (moveToScreenPointInfo.Moves != null) && (moveToScreenPointInfo.Moves.Count > 0))
        {
            moveConfig = moveToScreenPointInfo;
        }
        else
        {
            Debug.LogError("Don't can find MoveToScreenPointConfig with Key: " + key);
        }

        return (moveConfig != null);
    }

    private IEnumerator DoMoveByMoveConfig(MoveToScreenPointConfig customMoveConfig)
    {
        for (int i = 0; i < customMoveConfig.Moves.Count; i++)
        {
            yield return DoMoveByMoveInfo(customMoveConfig.Moves[i]);
        }
    }

    private IEnumerator DoMoveByMoveInfo(MoveConfig moveInfo)
    {
        float curLerpTime = 0f;
        // The target is computed once per move, so camera motion during the move does not change
        // where it ends.
        Vector2 targetPoint = Camera.main.ScreenToWorldPoint(Camera.main.ViewportToScreenPoint(moveInfo.ViewPortTargetPosition));
        Vector2 initialPoint = transform.position;

        while (transform.position.ToVector2() != targetPoint)
        {
            // Lerp clamps its fraction to 1, so the loop reaches the target once elapsed time
            // passes Duration. A Duration of 0 gives an infinite fraction and lands in a single
            // step.
            curLerpTime += Time.fixedDeltaTime;
            transform.position = (Vector3)Vector2.Lerp(initialPoint, targetPoint, curLerpTime / moveInfo.Duration);
            yield return new WaitForFixedUpdate();
        }

        moveInfo.OnFinishMove.Trigger();
    }
}
