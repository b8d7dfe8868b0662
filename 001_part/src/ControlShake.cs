/*
 * Drives controller vibration through Rewired when this global event fires, for one player index
 * or for every player Rewired reports. Each shake first checks that player's entry in
 * configuration.playerShakeCondition. If the entry allows it, every entry of Data is sent as a
 * SetVibration call on that player.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;

[CreateAssetMenu(fileName = "ControlShake", menuName = "GlobalEvent/ControlShake")]
public class ControlShakeGameEvent : GlobalEvent
{
    public List<ControlShakeData> Data;

    public ControlShakeConfiguration configuration;

    [SerializeField]
    private int _player;

    [SerializeField]
    private bool _shakeAllPlayers;

    /// <summary>
    /// Looked up from Rewired on every access, so it always follows the current _player value.
    /// </summary>
    private Rewired.Player _playerInput { get { return Rewired.ReInput.players.GetPlayer(_player); } }

    private bool ShouldVibrate
    {
        get
        {
            return configuration.playerShakeCondition[_player].Value;
        }
    }

    private bool hasNoControlConfiguration
    {
        get
        {
            return configuration.playerShakeCondition.Count <= _player;
        }
    }

    public void SetPlayer(int index)
    {
        _player = index;
    }

    public void SetPlayerAndTrigger(int index)
    {
        SetPlayer(index);
        base.SelfTrigger();
    }

    protected override void OnTriggerLogic(object caller)
    {
        base.OnTriggerLogic(caller);

        if (_shakeAllPlayers)
        {
            int length = Rewired.ReInput.players.allPlayerCount;

            for (int i = 0; i < length; i++)
            {
                // Reassigning _player lets Shake and Vibrate reuse the single-player path; _player
                // keeps the last index once the loop ends.
                _player = i;
                Shake();
            }

            return;
        }

        Shake();
    }

    private void Shake()
    {
        // hasNoControlConfiguration must come first: with two condition entries and player 2, 2 <=
        // 2 is true, so the || never reaches ShouldVibrate's out-of-range index.
        if (hasNoControlConfiguration || !ShouldVibrate)
            return;

        for (int i = Data.Count - 1; i >= 0; i--)
        {
            var shake = Data[i];
            Vibrate(shake);
        }
    }

    void Vibrate(ControlShakeData shakeData)
    {
        _playerInput.SetVibration(shakeData.MotorIndex, shakeData.MotorLevel, shakeData.duration);
    }
}

[System.Serializable]
public class ControlShakeData
{
    public int MotorIndex;

    public float MotorLevel;

    public float duration;
}
