/*
 * Keeps the running score. Each contribution is multiplied by the current combo multiplier and
 * added to `_currentScore`. Contributions that carry a `FromId` are also summed per origin in
 * `PointsByOrigin`. Every accepted change raises `_onScoreChange` with the delta, the new total
 * and the position. At the end of a combo, its points are shared out as new contributions.
 * `CalcFinalScore` adds bonuses for the best combo and the enemies killed.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class ScoreManager : MonoBehaviour
{
    [SerializeField]
    private GlobalEvent _onDoScore;
    [SerializeField]
    private GlobalEvent _onScoreChange;
    [SerializeField]
    private LongReactiveScriptable _currentScore;
    [SerializeField]
    private int _pointsByComboHit;
    [SerializeField]
    private int _pointsByEnemy;

    [SerializeField]
    private LongReactiveScriptable _finalScore;
    [SerializeField]
    private IntReactiveScriptable _maxComboValue;
    [SerializeField]
    private IntReactiveScriptable _currentEnemiesKilled;
    private int _comboMultiplierValue = 1;

    public void SetupInitialScore(long score)
    {
        _currentScore.SetValue(score);
    }

    public void OnComboMultiplayerChange(ComboMultiplier comboMultiplier)
    {
        _comboMultiplierValue = comboMultiplier.Multiplier;
    }

    public void OnDoScore(GlobalEventInfo info)
    {
        if (!info.TryGetCallerValue(out ScoreContribution scoreContribution))
        {
            return;
        }
        CreateScoreEvent(scoreContribution);
    }

    public void OnComboChange(GlobalEventInfo info)
    {
        if (!info.TryGetCallerValue(out ComboMultiplier multiplier))
        {
            return;
        }
        _comboMultiplierValue = multiplier.Multiplier;
    }

    public void OnComboHitFinish(GlobalEventInfo info)
    {
        if (!info.TryGetCallerValue(out ComboHitMessage comboHitMessage))
            return;

        var contributorsCount = PointsByOrigin.Keys.Count;
        // Dividing by the multiplier here and multiplying again in `CreateScoreEvent` means a
        // bigger combo does not inflate combo points. For example, 100 points with 2 origins and
        // multiplier 3 give 100 / 5 = 20 each, added as 60 per origin.
        var totalDelimiter = contributorsCount + _comboMultiplierValue;

        //Kill by player;
        if (contributorsCount == 0)
        {
            var scoreContribution = ScriptableObject.CreateInstance<ScoreContribution>();
            scoreContribution.ResetCustomValues();
            // Integer division, so 3 points over a divisor of 5 give 0, and `CreateScoreEvent`
            // drops that share.
            scoreContribution.ContributionValue = comboHitMessage.ScorePoints / totalDelimiter;
            CreateScoreEvent(scoreContribution);
            return;
        }
        //Kill by Buddy
        foreach (var contributor in PointsByOrigin.ToList())
        {
            var scoreContribution = ScriptableObject.CreateInstance<ScoreContribution>();
            scoreContribution.ResetCustomValues();
            scoreContribution.FromId = contributor.Key;
            scoreContribution.ContributionValue = comboHitMessage.ScorePoints / totalDelimiter;
            CreateScoreEvent(scoreContribution);
        }
    }

    public void CalcFinalScore()
    {
        // For example, 1000 + 12 × 50 + 8 × 20 = 1760 when a combo hit is worth 50 and an enemy
        // 20.
        _finalScore.SetValue(_currentScore.Value + _maxComboValue.Value * _pointsByComboHit + _currentEnemiesKilled.Value * _pointsByEnemy);
    }

    private void CreateScoreEvent(ScoreContribution pointConfig)
    {
        if (pointConfig == null)
        {
            return;
        }

        // Zero or negative contributions change nothing and raise no event.
        if (pointConfig.ContributionValue <= 0)
        {
            return;
        }
        int deltaValue = pointConfig.ContributionValue * _comboMultiplierValue;

        if (!string.IsNullOrEmpty(pointConfig.FromId))
        {
            if (!PointsByOrigin.ContainsKey(pointConfig.FromId))
            {
                PointsByOrigin[pointConfig.FromId] = deltaValue;
            }
            else
            {
                PointsByOrigin[pointConfig.FromId] += (deltaValue);
            }
        }

        _currentScore.SetValue(_currentScore.Value + deltaValue);

        _onScoreChange.Trigger(new ScoreChangeEvent
        {
            DeltaValue = deltaValue,
            CurrentScore = _currentScore.Value,
            Position = pointConfig.Position
        });
    }

    /// <summary>
    /// Totals per contribution origin. They keep growing until something outside this class clears
    /// them.
    /// </summary>
    public Dictionary<string, long> PointsByOrigin = new Dictionary<string, long>(2);
}

public class ScoreChangeEvent
{
    public long DeltaValue;
    public long CurrentScore;
    public Vector3? Position;
}
