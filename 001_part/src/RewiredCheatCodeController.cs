/*
 * Detects cheat code sequences from Rewired input. Each Definition walks through its list of
 * actions, advancing one step per matching press, resetting on a wrong press or on a pause longer
 * than AllowedDelay, and raising CheatEvent when the last step matches. Update feeds presses to
 * every definition, but only in frames where some button or negative button went down, while
 * FixedUpdate drives each timeout. Input comes from one player chosen by _playerId, or from both
 * game players when _observerTwoPlayers is set.
 */
using Rewired;
using System.Collections.Generic;
using UnityEngine;

public class RewiredCheatCodeController : MonoBehaviour
{
    [System.Serializable]
    public class Definition
    {
        public List<RewiredActionDefinition> RewiredActions;
        public VoidGameEvent CheatEvent;
        public float AllowedDelay = 1.0f;

        private float _delayTimer;
        private int _currentIndex;
        private bool _needProcessDelay;

        public void ProcessDelay()
        {
            // The timer runs only between a matched step and the next reset.
            if (!_needProcessDelay) { return; }

            _delayTimer += Time.fixedDeltaTime;
            if (_delayTimer > AllowedDelay)
            {
                ResetCheatInput();
            }
        }

        public void CheckUserInput(Player playerInput)
        {
            // RewiredActions must not be empty. Every definition sees every press, so a press that
            // is not the current step resets this sequence, and that press is not retried as a
            // first step.
            var definition = RewiredActions[_currentIndex];
            if(definition.Type == InputActionType.Axis)
            {
                var rawAxis = playerInput.GetAxisRaw(definition.ActionName);
                // An axis at rest neither advances nor resets the sequence.
                if (rawAxis == 0) { return; }

                if ((rawAxis > 0 && definition.Positive) || (rawAxis < 0 && !definition.Positive))
                {
                    _needProcessDelay = true;
                    _currentIndex++;
                    // Each matched step restarts the timeout, so AllowedDelay limits the gap
                    // between steps, not the whole sequence; with 1.0, a three-step code may take
                    // nearly two seconds.
                    _delayTimer = 0;

                    if (_currentIndex == RewiredActions.Count)
                    {
                        CheatEvent.Trigger();
                        ResetCheatInput();
                    }
                }
                else
                {
                    ResetCheatInput();
                }
            }
            else
            {
                if (playerInput.GetButtonDown(definition.ActionName) ||
                    playerInput.GetNegativeButtonDown(definition.ActionName))
                {
                    _needProcessDelay = true;
                    _currentIndex++;
                    _delayTimer = 0;

                    if (_currentIndex == RewiredActions.Count)
                    {
                        CheatEvent.Trigger();
                        ResetCheatInput();
                    }
                }
                else
                {
                    ResetCheatInput();
                }
            }
        }

        public void ResetCheatInput()
        {
            _currentIndex = 0;
            _delayTimer = 0;
            _needProcessDelay = false;
        }
    }

    [System.Serializable]
    public class RewiredActionDefinition
    {
        public InputActionType Type;
        public bool Positive;
        public string ActionName;
    }

    [SerializeField] private int _playerId = -1; // The Rewired player id
    [SerializeField] private List<Definition> _cheatsDefinitions;
    [SerializeField] private bool _observerTwoPlayers;

    private Player _playerInput
    {
        get
        {
            // Evaluated on each access; a negative id selects Rewired's system player.
            return _playerId < 0 ? ReInput.players.SystemPlayer : ReInput.players.GetPlayer(_playerId);
        }
    }

    private void FixedUpdate()
    {
        foreach (var cheatDefinition in _cheatsDefinitions)
        {
            cheatDefinition.ProcessDelay();
        }
    }

    private void Update()
    {
        if (!_observerTwoPlayers)
        {
            if (_playerInput == null)
            {
                // With no player the component disables itself, which also stops FixedUpdate and
                // so the timeouts.
                enabled = false;
                return;
            }

            // Negative presses count too, so a step down or left can be part of a sequence.
            if (_playerInput.GetAnyButtonDown() || _playerInput.GetAnyNegativeButtonDown())
            {
                foreach (var cheatDefinition in _cheatsDefinitions)
                {
                    cheatDefinition.CheckUserInput(_playerInput);
                }
            }
        }
        else
        {
            // P1 is checked first, so in a frame where both press, only P1's input counts. Both
            // players advance the same Definition state, so a sequence may mix their presses.
            if(GameInput.Instance.InputP1.GetAnyButtonDown() || GameInput.Instance.InputP1.GetAnyNegativeButtonDown())
            {
                foreach (var cheatDefinition in _cheatsDefinitions)
                {
                    cheatDefinition.CheckUserInput(GameInput.Instance.InputP1);
                }
            }
            else if (GameInput.Instance.InputP2.GetAnyButtonDown() || GameInput.Instance.InputP2.GetAnyNegativeButtonDown())
            {
                foreach (var cheatDefinition in _cheatsDefinitions)
                {
                    cheatDefinition.CheckUserInput(GameInput.Instance.InputP2);
                }
            }
        }
    }
}
