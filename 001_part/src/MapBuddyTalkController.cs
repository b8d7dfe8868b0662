/*
 * Runs a companion dialogue panel on the map. TrySetup picks the state-sprite and talk configs for
 * a waypoint's companion, then StartTalkLogic runs a coroutine that types each talk line that
 * passes the first-time and player-count filters, waiting first for typing to finish and then for
 * input to advance. Input arrives through InteractWithBuddy, which skips typing, cancels while a
 * selection group shows, or sets the advance flag that the coroutines poll. Finishing the sequence
 * closes the panel and then asks the waypoint to change a player's companion, while CancelRoutine
 * types the cancel line and closes without registering that callback. ResetValues clears the
 * shared flags and hides both selection groups on enable and at each end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;
using UniRx;

public class MapBuddyTalkController : MonoBehaviour
{
    public UIGroup UIGroup;

    [SerializeField]
    private string _emptyLocKey = "GENERAL/EMPTY";
    [SerializeField]
    private TextTyper _textTyper;
    [SerializeField]
    private CanvasGroup _characterSelectionGroup;
    [SerializeField]
    private CanvasGroup _confirmSelectionGroup;
    [SerializeField]
    private UISelectableMouseChangeFocusFix _p1CharacterSelectionSelectable;
    [SerializeField]
    private Image _p1CharacterSelectionImg;
    [SerializeField]
    private Image _p2CharacterSelectionImg;
    [SerializeField]
    private BoolReactiveScriptable _player1WithRb;
    [SerializeField]
    private Sprite _rbCharacterSelection;
    [SerializeField]
    private Sprite _rgCharacterSelection;
    [SerializeField]
    private Localize _textLocalize;
    [SerializeField]
    private Localize _yesTextLocalize;
    [SerializeField]
    private Localize _noTextLocalize;
    [SerializeField]
    private Image _buddyImage;
    [SerializeField]
    private List<BuddyStateImageConfig> _buddyStateImagesConfig;
    [SerializeField]
    private List<BuddyTalkConfig> _buddyTalkConfigs;

    /// <summary>
    /// Set by TrySetup; StartTalkLogic does nothing unless both of these are non-null.
    /// </summary>
    private BuddyStateImageConfig _selectedBuddyState;
    private BuddyTalkConfig _selectedBuddyTalk;
    private BuddyMapWayPoint _wayPoint;
    /// <summary>
    /// Gates all input methods; it is set when the sequence starts and cleared by ResetValues.
    /// </summary>
    private bool _isTalking;
    private bool _isCanceled;
    /// <summary>
    /// Polled by both coroutines; GoToNextTalk or a repeated cancel sets it, and each wait clears
    /// it afterwards.
    /// </summary>
    private bool _goToNextTalk;
    private bool _isForTwoPlayers;
    private bool _isFirstTime;
    /// <summary>
    /// Chooses which player's companion changes in two-player mode; it is reset to true on each
    /// setup and changes only while character selection is interactable.
    /// </summary>
    private bool _changePlayer1Buddy = true;
    private CompositeDisposable _disposable = new CompositeDisposable();

    public VoidGameEvent OnPlayerInteractWithBuddy;

    /// <summary>
    /// Subscriptions are made in OnEnable and cleared here, so the character-selection sprites
    /// follow _player1WithRb whenever the panel is enabled.
    /// </summary>
    private void OnDisable()
    {
        _disposable.Clear();
    }

    private void OnEnable()
    {
        _disposable.Add(_player1WithRb.Subscribe(OnPlayerChangeCharacter));
        ResetValues();
    }

    /// <summary>
    /// Cuts the id at the first "lvl" in any case, e.g. "abcLvl2" gives index 3 and returns "abc",
    /// while "abc" has no match (-1) and is returned whole.
    /// </summary>
    private static string GetBuddyIdPrefix(string id)
    {
        int index = id.IndexOf("lvl", System.StringComparison.OrdinalIgnoreCase);
        return index < 0 ? id : id.Substring(0, index);
    }

    /// <summary>
    /// Player 1's image shows the sprite of the character player 1 is using, and player 2's shows
    /// the other one.
    /// </summary>
    private void OnPlayerChangeCharacter(bool player1WithRb)
    {
        if (player1WithRb)
        {
            _p1CharacterSelectionImg.sprite = _rbCharacterSelection;
            _p2CharacterSelectionImg.sprite = _rgCharacterSelection;
            return;
        }

        _p1CharacterSelectionImg.sprite = _rgCharacterSelection;
        _p2CharacterSelectionImg.sprite = _rbCharacterSelection;
    }

    public bool TrySetup(BuddyMapWayPoint wayPoint, bool twoPlayers, bool isFirstTime)
    {
        _wayPoint = wayPoint;
        _isForTwoPlayers = twoPlayers;
        _isFirstTime = isFirstTime;
        _changePlayer1Buddy = true;
        // The fields above are assigned even when setup fails here.
        if(_wayPoint == null)
        {
            Debug.Log("Don't can setup Buddy Talk with a null wayPoint");
            return false;
        }

        // Matches on the id prefix before "lvl", ignoring case, so "fooLvl2" style ids of one
        // companion share a config. An id without "lvl" is compared whole.
        _selectedBuddyState = _buddyStateImagesConfig.Find((x) => GetBuddyIdPrefix(x.BuddyId) == GetBuddyIdPrefix(wayPoint.BuddyUID));
        if (_selectedBuddyState == null)
        {
            Debug.Log("Don't can find BuddyStateImageConfig for id \"" + wayPoint.BuddyUID + "\"");
            return false;
        }

        // Unlike the state lookup, this one needs an exact match with the state config's full
        // BuddyId.
        _selectedBuddyTalk = _buddyTalkConfigs.Find((x) => x.BuddyId.Equals(_selectedBuddyState.BuddyId));
        if (_selectedBuddyTalk == null)
        {
            Debug.Log("Don't can find BuddyTalkConfig for id \"" + wayPoint.BuddyUID + "\"");
            return false;
        }

        if(_selectedBuddyTalk.OnSetupState == null)
        {
            Debug.Log("Don't can find SetupState on BuddyTalkConfig for id \"" + wayPoint.BuddyUID + "\"");
            return false;
        }

        // When no sprite is set for the setup state, the ?. leaves the image with a null sprite.
        _buddyImage.sprite = _selectedBuddyState.StatesImage.Find((x) => x.State.Equals(_selectedBuddyTalk.OnSetupState))?.Image;
        _yesTextLocalize.SetTerm(_selectedBuddyTalk.YesTextKey.mTerm);
        _noTextLocalize.SetTerm(_selectedBuddyTalk.NoTextKey.mTerm);

        return true;
    }

    public void StartTalkLogic()
    {
        if (_selectedBuddyState == null || _selectedBuddyTalk == null)
            return;

        // Started by name so CancelInteractionWithBuddy can stop it with StopCoroutine of the same
        // name.
        StartCoroutine("ProcessTalkRoutine");
    }

    private IEnumerator ProcessTalkRoutine()
    {
        _isTalking = true;
        _isCanceled = false;
        for (int i = 0; i < _selectedBuddyTalk.SequenceTalks.Count; i++)
        {
            BuddyTalk talk = _selectedBuddyTalk.SequenceTalks[i];
            // A talk that fails the filters is skipped without waiting or firing the interaction
            // event.
            if (TalkIsValid(talk))
            {
                _buddyImage.sprite = _selectedBuddyState.StatesImage.Find((x) => x.State.Equals(talk.State))?.Image;
                _textLocalize.SetTerm(talk.TalkKey.mTerm);

                // A fresh local flag for each talk, flipped by the typer's completion callback.
                bool finishTyper = false;
                _textTyper.OnCompleteTypeText.Register(() =>
                {
                    finishTyper = true;
                }, 
                () => { return finishTyper; });
                _textTyper.TypeText();

                yield return new WaitWhile(() => { return !finishTyper; });

                if(talk.EnableCharacterSelection)
                {
                    _characterSelectionGroup.interactable = true;
                    _characterSelectionGroup.alpha = 1;
                    _p1CharacterSelectionSelectable.ForceFocus();
                }
                if (talk.EnableConfirmSelection)
                {
                    _confirmSelectionGroup.interactable = true;
                    _confirmSelectionGroup.alpha = 1;
                }

                // Selection groups stay visible until input sets _goToNextTalk, so the choice made
                // in them is read before this talk ends.
                yield return new WaitWhile(() => { return !_goToNextTalk; });

                if (talk.EnableCharacterSelection)
                {
                    _characterSelectionGroup.interactable = false;
                    _characterSelectionGroup.alpha = 0;
                }
                if (talk.EnableConfirmSelection)
                {
                    _confirmSelectionGroup.interactable = false;
                    _confirmSelectionGroup.alpha = 0;
                }
                // Cleared so the next talk waits for new input instead of passing straight
                // through.
                _goToNextTalk = false;

                OnPlayerInteractWithBuddy.Trigger();
            }
        }

        // Clearing _isTalking here makes input ignored while the panel closes.
        ResetValues();
        bool changedPlayerBuddy = false;
        // Runs once the panel has closed. With one player, player 1's companion always changes;
        // with two, the character-selection choice decides which player's changes.
        UIGroup.OnFinishClose.Register((group) =>
        {
            if(!_isForTwoPlayers)
                _wayPoint.TryChangePlayer1Buddy();
            else
            {
                if(_changePlayer1Buddy)
                    _wayPoint.TryChangePlayer1Buddy();
                else
                    _wayPoint.TryChangePlayer2Buddy();
            }

            changedPlayerBuddy = true;
        },
        () => 
        {
            return changedPlayerBuddy;
        });
        UIGroup.Close();
    }

    /// <summary>
    /// Example: on the first visit with two players, a talk marked DontShowInFirstTime or
    /// ShowOnlyIsForOnePlayer is skipped, and one with neither flag is shown.
    /// </summary>
    private bool TalkIsValid(BuddyTalk talk)
    {
        if (!_isFirstTime && talk.ShowOnlyInFirstTime)
            return false;

        if (_isFirstTime && talk.DontShowInFirstTime)
            return false;

        if (!_isForTwoPlayers && talk.ShowOnlyIsForTwoPlayers)
            return false;

        if (_isForTwoPlayers && talk.ShowOnlyIsForOnePlayer)
            return false;

        return true;
    }

    public void SetChangePlayer1Buddy(bool value)
    {
        // The choice can only change while character selection is on screen.
        if (!_characterSelectionGroup.interactable)
            return;

        _changePlayer1Buddy = value;
    }

    /// <summary>
    /// Order of precedence: unfinished typing is completed first; the cancel button cancels only
    /// while a selection group is interactable; any other press advances.
    /// </summary>
    public void InteractWithBuddy(bool cancelBtn)
    {
        if (!_isTalking)
            return;

        if(_textTyper.CanSkipType)
        {
            _textTyper.SkipTypeText();
            return;
        }

        if ((_confirmSelectionGroup.interactable || _characterSelectionGroup.interactable) && cancelBtn)
        {
            CancelInteractionWithBuddy();
            return;
        }

        GoToNextTalk();
    }

    private void GoToNextTalk()
    {
        if (!_isTalking)
            return;

        if (_textTyper.CanSkipType)
        {
            _textTyper.SkipTypeText();
            return;
        }

        _goToNextTalk = true;
    }

    private void CancelInteractionWithBuddy()
    {
        if (!_isTalking)
            return;

        // Once the cancel line is playing, a cancel press finishes typing or advances instead of
        // restarting the cancel.
        if(_isCanceled)
        {
            if (_textTyper.CanSkipType)
            {
                _textTyper.SkipTypeText();
                return;
            }

            _goToNextTalk = true;
            return;
        }

        if (_textTyper.CanSkipType)
        {
            _textTyper.SkipTypeText();
            return;
        }

        // The sequence stops where it is, so its close callback is never registered on this path.
        StopCoroutine("ProcessTalkRoutine");
        StartCoroutine("CancelRoutine");
    }

    private IEnumerator CancelRoutine()
    {
        // Hiding both groups first means later cancel presses fall through InteractWithBuddy to
        // GoToNextTalk.
        _characterSelectionGroup.interactable = false;
        _characterSelectionGroup.alpha = 0;
        _confirmSelectionGroup.interactable = false;
        _confirmSelectionGroup.alpha = 0;
        _goToNextTalk = false;
        _isCanceled = true;

        // Shown whatever the first-time and player-count flags are, since TalkIsValid is not
        // applied to it.
        BuddyTalk talk = _selectedBuddyTalk.OnCancelTalk;

        _buddyImage.sprite = _selectedBuddyState.StatesImage.Find((x) => x.State.Equals(talk.State))?.Image;
        _textLocalize.SetTerm(talk.TalkKey.mTerm);
        bool finishTyper = false;
        _textTyper.OnCompleteTypeText.Register(() =>
        {
            finishTyper = true;
        }, () => { return finishTyper; });
        _textTyper.TypeText();

        // The interaction event fires once when the cancel line starts and again before closing.
        OnPlayerInteractWithBuddy.Trigger();

        yield return new WaitWhile(() => { return !finishTyper; });
        yield return new WaitWhile(() => { return !_goToNextTalk; });

        OnPlayerInteractWithBuddy.Trigger();
        // _isTalking stays true from the stopped sequence until ResetValues runs here.
        UIGroup.Close();
        ResetValues();
    }

    private void ResetValues()
    {
        _textLocalize.SetTerm(_emptyLocKey);
        _isTalking = false;
        _isCanceled = false;
        _goToNextTalk = false;
        _characterSelectionGroup.interactable = false;
        _characterSelectionGroup.alpha = 0;
        _confirmSelectionGroup.interactable = false;
        _confirmSelectionGroup.alpha = 0;
    }

    [System.Serializable]
    public class BuddyStateImageConfig
    {
        public string BuddyId;
        public List<BuddyStateImage> StatesImage;
    }

    [System.Serializable]
    public class BuddyStateImage
    {
        public MapBuddyTalkState State;
        public Sprite Image;
    }

    [System.Serializable]
    public class BuddyTalkConfig
    {
        public string BuddyId;
        public MapBuddyTalkState OnSetupState;
        public List<BuddyTalk> SequenceTalks;
        public BuddyTalk OnCancelTalk;
        public LocalizedString YesTextKey;
        public LocalizedString NoTextKey;
    }

    [System.Serializable]
    public class BuddyTalk
    {
        public MapBuddyTalkState State;
        public LocalizedString TalkKey;
        public bool ShowOnlyInFirstTime;
        public bool DontShowInFirstTime;
        public bool ShowOnlyIsForTwoPlayers;
        public bool ShowOnlyIsForOnePlayer;
        public bool EnableConfirmSelection;
        public bool EnableCharacterSelection;
    }
}
