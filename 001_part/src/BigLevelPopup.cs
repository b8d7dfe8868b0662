/*
 * Fills the level popup either with a saved level's mission info or with arcade-mode info. It
 * toggles the matching group and banner and drives the animator's "Gold" flag from the saved
 * result. Before either setup runs, the popup mirrors its listed transforms by which half of the
 * screen the player-1 walker is on, so SetPlayer1MapPathWalkerTransform must be called first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BigLevelPopup : MonoBehaviour
{
    public AnimatorManager AnimatorManager;
    public UIGroup UIGroup;

    [SerializeField]
    private GameObject _missionGroupInfo;
    [SerializeField]
    private LevelMissionGroupSaveStateRender _levelMissionGroupSaveStateRender;
    [SerializeField]
    private List<RectTransform> _inverseScaleTransforms;

    [SerializeField]
    private Image _levelBannnerImg;

    [SerializeField]
    private GameObject _arcadeModeGroupInfo;
    [SerializeField]
    private Sprite _arcadeModeBanner;

    private Transform _playerMapPathWalker;

    public void Setup(GameLevelInformation levelInformation, SavedGameLevel savedGameLevel)
    {
        UpdatePopupPosition();

        _missionGroupInfo.SetActive(true);
        _arcadeModeGroupInfo.SetActive(false);
        _levelBannnerImg.sprite = levelInformation.SetBanner;
        _levelMissionGroupSaveStateRender.Setup(savedGameLevel);

        // The mission renderer above receives the null save as it is; here the Gold flag is simply
        // cleared.
        if (savedGameLevel == null)
        {
            AnimatorManager.SetBool("Gold", false);
            return;
        }
        AnimatorManager.SetBool("Gold", savedGameLevel.Platinum);
    }

    public void SetupArcadeMode(SavedArcadeModeInfo savedArcadeModeInfo)
    {
        UpdatePopupPosition();

        _missionGroupInfo.SetActive(false);
        _arcadeModeGroupInfo.SetActive(true);
        _levelBannnerImg.sprite = _arcadeModeBanner;
        AnimatorManager.SetBool("Gold", savedArcadeModeInfo.Platined);
    }

    public void SetPlayer1MapPathWalkerTransform(Transform player1MapPathWalkerTransform)
    {
        _playerMapPathWalker = player1MapPathWalkerTransform;
    }

    private void UpdatePopupPosition()
    {
        // Viewport x runs from 0 to 1 across the screen, so a walker at x 0.7 counts as facing
        // right and one at 0.3 does not.
        bool facingRight = Camera.main.WorldToViewportPoint(_playerMapPathWalker.transform.position).x >= 0.5f;
        foreach (var t in _inverseScaleTransforms)
        {
            // Negative x scale is the mirrored state: on the right half each transform ends
            // negative, on the left half positive, and one already in the wanted state is left
            // alone.
            if (facingRight && t.localScale.x > 0 || !facingRight && t.localScale.x < 0)
            {
                t.localScale = t.localScale.WithX(t.localScale.x * -1);
            }
        }
    }
}
