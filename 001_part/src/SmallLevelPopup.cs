/*
 * Fills a level's small popup from its save and plays its open animation, raising an event once
 * opening finishes. Setup hands the save to the mission icon renderer and opens the popup. With no
 * save, it hides the character sprite and swaps in the one-mission animator override; otherwise it
 * shows the saved score and the character. A shared reactive bool sets both the animator's RB
 * parameter and which character sprite is drawn.
 */
using UnityEngine;

public class SmallLevelPopup : MonoBehaviour
{
    #region Events
    [HideInInspector]
    public VoidGameEvent OnFinishOpenLevelPopup = new VoidGameEvent();
    #endregion
    #region Public Variables
    public AnimatorManager AnimatorManager;
    public LevelMissionGroupIconSaveStateRender LevelMissionGroupIconSaveStateRender
    {
        get { return _levelMissionGroupIconSaveStateRender; }
    }

    public Animator PopupAnimator;
    public AnimatorOverrideController OneMissionAC;
    #endregion
    #region Private Variables
    [SerializeField] private LevelMissionGroupIconSaveStateRender _levelMissionGroupIconSaveStateRender;
    [SerializeField] private TextMesh _scoreText;
    [SerializeField] private SpriteRenderer _characterSpriteRenderer;
    [SerializeField] private BoolReactiveScriptable _player1WithRb;
    [SerializeField] private Sprite _rbSprite;
    [SerializeField] private Sprite _rgSprite;
    #endregion

    #region Public Methods
    public void Setup(GameLevelInformation levelInformation, SavedGameLevel savedGameLevel)
    {
        _levelMissionGroupIconSaveStateRender.Setup(savedGameLevel);
        // This runs before the null check, so a level with no save still gets the RB flag, the
        // sprite and the Open trigger.
        UpdateCharacterOpenPopup();

        if (savedGameLevel == null)
        {
            _characterSpriteRenderer.gameObject.SetActive(false);
            PopupAnimator.runtimeAnimatorController = OneMissionAC;
            // Returning here leaves _scoreText untouched, so it keeps whatever text it held
            // before.
            return;
        }

        _scoreText.text = savedGameLevel.LevelScore.ToString();
        // The character sprite is shown for a level with saved data.
        _characterSpriteRenderer.gameObject.SetActive(true);
    }

    public void UpdateCharacterOpenPopup()
    {
        AnimatorManager.SetBool("RB", _player1WithRb.Value);
        // True picks _rbSprite and false picks _rgSprite, matching the RB parameter set just
        // above.
        _characterSpriteRenderer.sprite = _player1WithRb.Value ? _rbSprite : _rgSprite;
        AnimatorManager._TriggerAnimatorParam("Open");
    }

    public void FinishOpenLevelPopup()
    {
        OnFinishOpenLevelPopup.Trigger();
    }
    #endregion
}
