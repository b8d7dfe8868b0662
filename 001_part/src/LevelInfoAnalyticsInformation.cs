/*
 * Adds level parameters to an analytics event before the base trigger logic runs. These are the
 * level's data path and, when enabled and a live GameTimeProgressController is found in the scene,
 * its wave and time info. Setup copies the serialized defaults into runtime fields, and the
 * protected getters read only those, so nothing is injected until Setup has run. UpdateLevelInfo
 * can later swap the level. Subclasses inject their own parameters first and then call this
 * OnTriggerLogic.
 */
using System;
using IxvoTec;
using UnityEngine;

[CreateAssetMenu(fileName = "LevelInfoEventTrigger", menuName = "Analytics/Racket/LevelInfoSimpleEvent")]
public class LevelInfoAnalyticsInformation : AnalyticsInformation
{
    [Serializable]
    protected class LevelParamsConfig
    {
        public string LevelParamName = "Level";
        public bool InjectLevelName = true;
        public bool InjectWaveInfo;
        public string WaveInfoParamName = "Waves";
    }

    [SerializeField] protected CurrentLevelInfo _defaultCurrentLevelInfo = default;
    [SerializeField] protected GameLevelInformation _defaultLevelInformation = default;
    [SerializeField] protected LevelParamsConfig _defaultLevelParamsConfig = default;

    protected CurrentLevelInfo _runtimeCurrentLevelInfo;
    protected GameLevelInformation _runtimeLevelInformation;
    protected LevelParamsConfig _runtimeLevelParamsConfig;
    protected GameTimeProgressController _runtimeGameTimeProgressController;

    protected CurrentLevelInfo _currentLevelInfo => _runtimeCurrentLevelInfo;
    protected GameLevelInformation _levelInformation => _runtimeLevelInformation;
    protected LevelParamsConfig _levelParamsConfig => _runtimeLevelParamsConfig;
    protected GameTimeProgressController _gameTimeProgressController => _runtimeGameTimeProgressController;

    public override void Setup()
    {
        _runtimeCurrentLevelInfo = _defaultCurrentLevelInfo;
        _runtimeLevelInformation = _defaultLevelInformation;
        _runtimeLevelParamsConfig = _defaultLevelParamsConfig;

        base.Setup();
    }

    protected override void OnTriggerLogic(object caller)
    {
        InjectLevelInfoParams();

        base.OnTriggerLogic(caller);
    }

    protected virtual void InjectLevelInfoParams()
    {
        // Without any level source nothing is injected, not even wave info.
        if (_currentLevelInfo == null && _levelInformation == null)
        {
            return;
        }

        if (_levelParamsConfig.InjectLevelName)
        {
            SetParamKeyToAddOrUpdate(_levelParamsConfig.LevelParamName);

            // The current level wins over the explicit level: with both set, the current level's
            // path is reported.
            if (_currentLevelInfo != null)
            {
                SetParamValue(_currentLevelInfo.LevelInfos.LevelDataPath);
            }
            else if (_levelInformation != null)
            {
                SetParamValue(_levelInformation.LevelDataPath);
            }
        }

        // The controller lookup runs before the flag is checked, so it happens on every trigger
        // that gets this far.
        if (TryFindGameTimeProgressController() && _levelParamsConfig.InjectWaveInfo)
        {
            SetParamKeyToAddOrUpdate(_levelParamsConfig.WaveInfoParamName);
            SetParamValue(_gameTimeProgressController.GetWaveAndTimeInfo());
        }
    }

    public virtual void UpdateLevelInfo(GameLevelInformation levelInfo)
    {
        _runtimeLevelInformation = levelInfo;
    }

    protected virtual bool TryFindGameTimeProgressController()
    {
        // A cached controller is reused while it is active and enabled; otherwise the scene is
        // searched again, and a found but disabled controller still yields false.
        if (_runtimeGameTimeProgressController != null && _runtimeGameTimeProgressController.isActiveAndEnabled)
        {
            return true;
        }

        _runtimeGameTimeProgressController = FindObjectOfType<GameTimeProgressController>();

        return _runtimeGameTimeProgressController != null && _runtimeGameTimeProgressController.isActiveAndEnabled;
    }
}
