using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tints every sprite of the boss, blending from the current colours to the target over a delay.
/// </summary>
public class BossSpriteManager : MonoBehaviour
{
    private List<SpriteRenderer> _renderers = new List<SpriteRenderer>();

    private Color _targetColor = Color.white;

    public void Setup(BossEnemy boss)
    {
        _renderers = new List<SpriteRenderer>(boss.GetComponentsInChildren<SpriteRenderer>(true));
    }

    public void ChangeColor(Color color, float delay)
    {
        StopAllCoroutines();
        _targetColor = color;
        StartCoroutine(ChangeColorRoutine(delay));
    }

    /// <summary>
    /// Stops a running blend and applies its target colour at once.
    /// </summary>
    public void ForceFinish()
    {
        StopAllCoroutines();
        SetColor(_targetColor);
    }

    private IEnumerator ChangeColorRoutine(float delay)
    {
        var initialColors = _renderers.ConvertAll(x => x.color);
        float time = 0f;

        while (time < delay)
        {
            for (int i = 0; i < _renderers.Count; i++)
            {
                _renderers[i].color = Color.Lerp(initialColors[i], _targetColor, time / delay);
            }

            yield return null;
            time += Time.deltaTime;
        }

        SetColor(_targetColor);
    }

    private void SetColor(Color color)
    {
        foreach (var spriteRenderer in _renderers)
        {
            spriteRenderer.color = color;
        }
    }
}
