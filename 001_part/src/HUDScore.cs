/*
 * Updates the on-screen score from score-change global events. Each event may spawn a floating
 * text showing the gained points, then restarts a coroutine that counts the displayed number
 * toward the new total, frame by frame. The displayed value is zero-padded to nine digits, so 1234
 * shows as 000001234.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class HUDScore : MonoBehaviour
{
    [SerializeField]
    private SpawnSource _pixelTextSpawnSource;

    [SerializeField]
    private List<EnemyPointsFont> _enemyPointsFont;

    [SerializeField]
    private Text _scoreText;

    [SerializeField]
    private float _incrementSpeed = 20;

    private long _currentScore;

    /// <summary>
    /// Events whose caller value is not a ScoreChangeEvent are ignored.
    /// </summary>
    public void GetScoreByGlobalInfo(GlobalEventInfo info)
    {
        ScoreChangeEvent scoreEvent;
        if (info.TryGetCallerValue<ScoreChangeEvent>(out scoreEvent))
        {
            OnScoreComputed(scoreEvent);
        }
    }

    public void SetupInitialScore(long score)
    {
        _currentScore = score;
        _scoreText.text = string.Format("{0:000000000}", _currentScore);
    }

    private void OnScoreComputed(ScoreChangeEvent scoreEvent)
    {
        CreateScoreTextEffect(scoreEvent);

        // Stopping the running count first means only one coroutine moves _currentScore; the new
        // one continues from whatever value the old one reached.
        StopAllCoroutines();
        StartCoroutine(UpdateScore(scoreEvent.CurrentScore));
    }

    private void CreateScoreTextEffect(ScoreChangeEvent scoreEvent)
    {
        // Events without a position get no floating text but still update the total.
        if (!scoreEvent.Position.HasValue)
        {
            return;
        }

        PixelTextMesh pixelText = _pixelTextSpawnSource.Spawn().GetComponent<PixelTextMesh>();
        Font enemyFont = GetEnemyPointFont(scoreEvent.DeltaValue);
        if (enemyFont != null)
        {
            pixelText.SetFont(enemyFont);
        }

        

        pixelText.transform.position = scoreEvent.Position.GetValueOrDefault();
        pixelText.SetText(scoreEvent.DeltaValue.ToString());
    }

    private IEnumerator UpdateScore(long score)
    {
        WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();

        while (_currentScore != score)
        {
            // Rounding away from the current value and stepping at least one unit, clamped to the
            // target, ensures it reaches the target in either direction, so the loop ends.
            float eased = iTween.FloatUpdate(_currentScore, score, _incrementSpeed);
            if (score > _currentScore)
            {
                // Example counting up from 10 to 100: an eased value of 10.3 rounds up to 11,
                // which is within the target and not below 11, so the score becomes 11. An eased
                // value of 99.6 gives min(100, 100) = 100, and the loop ends.
                _currentScore = Math.Max(_currentScore + 1, Math.Min(score, (long)Math.Ceiling(eased)));
            }
            else
            {
                _currentScore = Math.Min(_currentScore - 1, Math.Max(score, (long)Math.Floor(eased)));
            }

            _scoreText.text = string.Format("{0:000000000}", _currentScore);
            yield return endOfFrame;
        }
    }

    private Font GetEnemyPointFont(long points)
    {
        // Ranges are inclusive at both ends and the first match in list order wins; with no match,
        // the spawned text keeps its own font.
        EnemyPointsFont result = _enemyPointsFont.Find(x => x.Range.Min <= points && x.Range.Max >= points);
        if (result == null)
        {
            return null;
        }

        return result.Font;
    }
}

[Serializable]
public class EnemyPointsFont
{
    public RangeValue Range;
    public Font Font;
}
