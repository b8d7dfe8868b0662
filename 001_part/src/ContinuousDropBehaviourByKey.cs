/*
 * Runs timed drop sequences chosen by string key. Each key maps to a ContinuousDropConfig whose
 * DropDefinition creates a drop at this object every IntervalTime seconds until Duration elapses.
 * Progress is measured in fixed physics steps. The running state lives on the config itself:
 * IsProcessing stops the same key from being started twice, while different keys can run side by
 * side. StopAllContinuousDrop halts every sequence and resets each config's timers, including when
 * the component is disabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ContinuousDropBehaviourByKey : MonoBehaviour
{
    [SerializeField]
    private List<ContinuousDropConfig> _continuousDropConfigs;

    /// <summary>
    /// Disabling a MonoBehaviour stops its coroutines anyway. Resetting the configs here clears
    /// IsProcessing, so the keys can be started again after re-enabling.
    /// </summary>
    private void OnDisable()
    {
        StopAllContinuousDrop();
    }

    public void StopAllAndDoDrop(string key)
    {
        StopAllContinuousDrop();
        DoDrop(key);
    }

    public void DoDrop(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            Debug.LogWarning("ContinuousDropBehaviourByKey: key can't be null!");
            return;
        }

        // Find returns the first config whose Key matches, so a duplicated key only ever uses its
        // first entry.
        var continuousDropConfig = _continuousDropConfigs.Find(x => x.Key.Equals(key));
        if (continuousDropConfig == null)
        {
            Debug.LogWarning("ContinuousDropBehaviourByKey: don't find continuous drop config with key value \"" + key + "\"!");
            return;
        }

        if (continuousDropConfig.Definition == null)
        {
            Debug.LogWarning("ContinuousDropBehaviourByKey: Continuous drop config with key value \"" + key + "\" don't has definition value!");
            return;
        }

        // A second request for a key that is already running is ignored instead of starting a
        // parallel sequence.
        if (continuousDropConfig.IsProcessing)
        {
            return;
        }

        // The string overload of StartCoroutine passes the config as the single argument to
        // ContinuousDropRoutine.
        StartCoroutine("ContinuousDropRoutine", continuousDropConfig);
    }

    public void StopAllContinuousDrop()
    {
        // This stops every coroutine on this component, not only the drop routines.
        StopAllCoroutines();

        foreach (var continuousDropConfig in _continuousDropConfigs)
        {
            continuousDropConfig.TotalElapsedTime = 0;
            continuousDropConfig.LastDropElapsedTime = 0;
            continuousDropConfig.IsProcessing = false;
        }
    }

    private IEnumerator ContinuousDropRoutine(ContinuousDropConfig continuousDropConfig)
    {
        continuousDropConfig.IsProcessing = true;
        continuousDropConfig.TotalElapsedTime = 0;
        // Starting LastDropElapsedTime at IntervalTime makes the first loop pass drop immediately.
        // Starting at 0 delays the first drop by one interval. For example, with IntervalTime 0.5
        // and WaitIntervalOnFirstDrop false, a drop happens on the first step and then roughly
        // every 0.5 s.
        continuousDropConfig.LastDropElapsedTime = continuousDropConfig.WaitIntervalOnFirstDrop ? 0 : continuousDropConfig.IntervalTime;

        // Duration defaults to infinity, so by default the loop runs until it is stopped. An
        // IntervalTime of 0 drops on every fixed step.
        while (continuousDropConfig.TotalElapsedTime < continuousDropConfig.Duration)
        {
            if (continuousDropConfig.LastDropElapsedTime >= continuousDropConfig.IntervalTime)
            {
                continuousDropConfig.Definition.CreateDrop(gameObject);
                continuousDropConfig.LastDropElapsedTime = 0;
            }

            // Time is advanced by fixedDeltaTime and paced with WaitForFixedUpdate, so timing
            // follows physics steps rather than rendered frames.
            continuousDropConfig.TotalElapsedTime += Time.fixedDeltaTime;
            continuousDropConfig.LastDropElapsedTime += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }

        continuousDropConfig.IsProcessing = false;
    }

    [System.Serializable]
    private class ContinuousDropConfig
    {
        public string Key;
        public bool WaitIntervalOnFirstDrop;
        public float IntervalTime;
        public float Duration = Mathf.Infinity;
        public DropDefinition Definition;

        [ReadOnlyAttribute]
        public float TotalElapsedTime;
        [ReadOnlyAttribute]
        public float LastDropElapsedTime;
        [ReadOnlyAttribute]
        public bool IsProcessing;
    }
}
