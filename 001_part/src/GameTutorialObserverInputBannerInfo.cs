/*
 * A banner for one observed input. Setup fills its button images and localized texts. Show, Close
 * and Press only raise the matching start events, and FinishShow, FinishClose and FinishPress
 * raise the finish events the tutorial waits on. These start and finish methods sit in the
 * animation event callback region. IsPressed reports whether AnimatorManager.IsPlaying returns
 * true for Pressed.
 */
using UnityEngine;

public class GameTutorialObserverInputBannerInfo : MonoBehaviour
{
    public AnimatorManager AnimatorManager;
    
    public bool IsPressed   { get { return AnimatorManager.IsPlaying("Pressed"); } }
    
    public VoidGameEvent OnStartShow;
    
    public VoidGameEvent OnFinishShow;
    
    public VoidGameEvent OnStartClose;
    
    public VoidGameEvent OnFinishClose;
    
    public VoidGameEvent OnStartPress;
    
    public VoidGameEvent OnFinishPress;
    
    #region SETUP

    public void Setup(GameTutorialObserveInput.ObserveInputInfo inputInfo)
    {
        // The first button and text are always set.
        _buttonAxisImageMapper.UpdateAction(inputInfo.PanelActionName);
        _textLocalize.SetTerm(inputInfo.PanelActionTextKey);

        // The second button is hidden unless ShowTwoButtons is set, and its action is updated only
        // when it is shown. The second text term is assigned either way.
        _buttonAxisImageMapper2.gameObject.SetActive(inputInfo.ShowTwoButtons);
        _textLocalize2.SetTerm(inputInfo.PanelActionTextKey2);
        
        if(inputInfo.ShowTwoButtons)
        {
            _buttonAxisImageMapper2.UpdateAction(inputInfo.PanelActionNameButton2);
        }
    }
    
    #endregion

    #region UNITY_ANIMATION_EVENTS_CALLBACK

    [SerializeField]
    private ButtonAxisImageMapper _buttonAxisImageMapper;
    
    [SerializeField]
    private ButtonAxisImageMapper _buttonAxisImageMapper2;
    
    [SerializeField]
    private I2.Loc.Localize _textLocalize;
    
    [SerializeField]
    private I2.Loc.Localize _textLocalize2;
    
    public void Show()
    {
        OnStartShow.Trigger();
    }
    
    public void FinishShow()
    {
        OnFinishShow.Trigger();
    }
    
    public void Close()
    {
        OnStartClose.Trigger();
    }
    
    public void FinishClose()
    {
        OnFinishClose.Trigger();
    }
    
    public void Press()
    {
        OnStartPress.Trigger();
    }
    
    public void FinishPress()
    {
        OnFinishPress.Trigger();
    }

    #endregion
}
