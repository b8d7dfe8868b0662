/*
 * Mission banner with extra states. Its backgrounds depend on whether player 1 uses the RB set,
 * and a break background is mirrored along with the main one. A completed or lost look is chosen
 * once the mission result is processed. BreakOrb, FinishBreakOrb and FinishShow only raise their
 * events for listeners.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class LevelMissionBannerAllStates : LevelMissionBannerBase
{
    [FormerlySerializedAs("_breaBackgroundRender")] [SerializeField]
    protected Image _breakBackgroundRender;
    [SerializeField] protected Sprite _rbBackground;
    [SerializeField] protected Sprite _rgBakcground;

    [SerializeField] protected Image _barEffectRender;
    [SerializeField] protected Sprite _rbBarEffectBackground;
    [SerializeField] protected Sprite _rgBarEffectBakcground;

    [SerializeField] protected Sprite _completedBackground;
    [SerializeField] protected Sprite _completedIcon;
    [SerializeField] protected Sprite _lostBackground;

    [SerializeField] protected BoolReactiveScriptable _player1WithRB;

    public VoidGameEvent OnFinishShow;
    public VoidGameEvent OnFinishBreakOrb;
    public VoidGameEvent OnBreakOrb;
    public VoidGameEvent OnLoadCompletedState;
    public VoidGameEvent OnLoadLostState;
    public override void Setup(MissionDefinition mission, bool invertBgRender)
    {
        // This check runs before base.Setup, because the base sets _finishedSetup. The flip
        // therefore happens only on the first Setup, and a repeat call does not mirror it back.
        // Example: a first inverted Setup turns scale x from 1 to -1.
        if (!_finishedSetup & invertBgRender)
        {
            _breakBackgroundRender.rectTransform.localScale =
                _breakBackgroundRender.rectTransform.localScale.WithX(_breakBackgroundRender.rectTransform.localScale.x *
                                                                      -1);
        }

        base.Setup(mission, invertBgRender);
    }

    protected override void LoadBackgroundImage()
    {
        // The background and bar effect sprites come from the same set: RB when the flag is true,
        // RG otherwise.
        if (_player1WithRB.Value)
        {
            _backgroundRender.sprite = _rbBackground;
            _barEffectRender.sprite = _rbBarEffectBackground;
        }
        else
        {
            _backgroundRender.sprite = _rgBakcground;
            _barEffectRender.sprite = _rgBarEffectBakcground;
        }
    }

    public void BreakOrb()
    {
        OnBreakOrb.Trigger();
    }

    public virtual void FinishBreakOrb()
    {
        OnFinishBreakOrb.Trigger();
    }

    public virtual void ProcessMissionResult()
    {
        // The result reflects the conditions at the moment of the call. If every condition is
        // completed the completed state loads; anything else loads the lost state.
        if (_definition.Completed())
        {
            LoadCompletedState();
        }
        else
        {
            LoadLostState();
        }
    }

    protected virtual void LoadCompletedState()
    {
        _backgroundRender.sprite = _completedBackground;
        _iconRender.sprite = _completedIcon;
        OnLoadCompletedState.Trigger();
    }

    protected virtual void LoadLostState()
    {
        // Only the background changes here; the mission icon stays as it was set up.
        _backgroundRender.sprite = _lostBackground;
        OnLoadLostState.Trigger();
    }

    public virtual void FinishShow()
    {
        OnFinishShow.Trigger();
    }
}
