using System;
using IxvoTec;
using Rewired;

/// <summary>
/// Watches one player's skip button: while skipping is allowed, pressing it raises OnSkip.
/// </summary>
[Serializable]
public class SkipInputController
{
    private bool _canDoSkip;
    private EventSlot _onSkip = new EventSlot();

    public IEventRegister OnSkip => _onSkip;
    public bool CanDoSkip => _canDoSkip;

    public void SetCanDoSkip(bool canDoSkip)
    {
        _canDoSkip = canDoSkip;
    }

    /// <summary>
    /// Called by the owner once a frame with the player to read.
    /// </summary>
    public void CheckSkip(Player player)
    {
        if (_canDoSkip && player != null && player.GetButtonDown("Skip"))
            _onSkip.Trigger();
    }
}
