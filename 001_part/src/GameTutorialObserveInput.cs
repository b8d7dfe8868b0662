/*
 * A tutorial asset that builds one banner per entry in _inputsToObserve, waits until the chosen
 * player has performed every listed action of each entry, and then removes the banners.
 * ProcessTutorialRoutine runs the phases in order: create, show, observe, close and destroy. Each
 * timed phase resets a flag on every entry, counts the finish events raised by the banners, and
 * waits until the count equals the number of entries, taken from the list when the phase starts.
 * Input checking runs as a separate polling coroutine on the same holder, and the shared
 * _observeInput flag starts and stops it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "GameTutorialObserveInput", menuName = "CustomScriptables/Tutorial/ObserverInput")]
public class GameTutorialObserveInput : GameTutorialBase
{
    [SerializeField]
    private string                                              _playerToObserve = "P1";
    
    [SerializeField]
    private GameTutorialObserverInputBannerInfo                 _observerInputBannerPrefab;
    
    [SerializeField]
    private float                                               _delayBetweenShowPanel = 0.2f;
    
    [SerializeField]
    private float                                               _delayBetweenClosePanel = 0.2f;
    
    [SerializeField]
    private List<ObserveInputInfo>                              _inputsToObserve;

    private GameTutorialObserverInputPanelGroup                 _panelsParent;
    
    public VoidGameEvent                                        OnFinishShowPanels;
    
    public VoidGameEvent                                        OnPressedAllControls;
    
    public VoidGameEvent                                        OnFinishClosePanels;
    
    private bool                                                _observeInput;

    /// <summary>
    /// Maps _playerToObserve to the GameInput singleton's first or second player. Any value other
    /// than the exact strings P1 and P2 gives null.
    /// </summary>
    private Rewired.Player                                      _player
	{
		get
		{
			if(_playerToObserve.Equals("P1"))
			{
				return Singleton<GameInput>.Instance.InputP1;
			}

			if(_playerToObserve.Equals("P2"))
			{
				return Singleton<GameInput>.Instance.InputP2;
			}

			return null;
		}
	}

    protected override IEnumerator ProcessTutorialRoutine()
    {
        // Instance is set only while a panel group is enabled in the scene.
        _panelsParent = GameTutorialObserverInputPanelGroup.Instance;

        if(_panelsParent == null)
        {
            Debug.Log("Don't can find GameTutorialObserveInputPanelGroup on the scene.");
            // An early exit still returns to TutorialRoutine, which then calls FinishTutorialLogic
            // and marks the tutorial completed.
            yield break;
        }

        if(_player == null)
        {
            Debug.Log("Don't can find player control with id \"" + _playerToObserve + "\"");
            yield break;
        }
        
        // Banners must exist before the show phase, because that phase registers on and calls into
        // each entry's Banner.
        ProcessCreatePanelsLogic();
        
        yield return ProcessShowPanelsLogic();
        
        yield return ProcessObserverInputLogic();
        
        yield return ProcessClosePanelsLogic();
        
        ProcessDestroyPanelsLogic();
    }
    
    private void ProcessCreatePanelsLogic()
    {
        // Each entry's Banner is replaced by a new instance under the group's panel parent and is
        // filled from that entry.
        for(int i = 0; i < _inputsToObserve.Count; i++)
        {
            var inputInfo = _inputsToObserve[i];
            inputInfo.Banner = Instantiate(_observerInputBannerPrefab, _panelsParent.ObserverInputPanelsParent);
            inputInfo.Banner.Setup(inputInfo);
        }
    }
    
    private void ProcessDestroyPanelsLogic()
    {
        for(int i = 0; i < _inputsToObserve.Count; i++)
        {
            Destroy(_inputsToObserve[i].Banner.gameObject);
        }
    }
    
    private IEnumerator ProcessShowPanelsLogic()
    {
        // The target count is taken before the loop. The handler registered below increases
        // panelsFinishedShow once for each banner that finishes showing.
        var inputsCount = _inputsToObserve.Count;
        var panelsFinishedShow = 0;
        
        for(int i = 0; i < _inputsToObserve.Count; i++)
        {
            var inputInfo = _inputsToObserve[i];
            inputInfo.Showed = false;
            // The handler counts this banner and marks the entry shown. The second lambda passed
            // with it reads that same flag.
            inputInfo.Banner.OnFinishShow.Register(delegate()
            {
                panelsFinishedShow++;
                inputInfo.Showed = true;
            }, () => inputInfo.Showed);
            
            inputInfo.Banner.Show();
            
            // The delay follows every banner, the last one included. Three entries at 0.2 s
            // therefore spend at least 0.6 s here before waiting for the show events.
            if(_delayBetweenShowPanel > 0)
            {
                yield return new WaitForSeconds(_delayBetweenShowPanel);
            }
        }

        // Blocks until every banner has raised OnFinishShow.
        yield return new WaitWhile(()=> panelsFinishedShow < inputsCount);
        OnFinishShowPanels.Trigger();
    }
    
    private IEnumerator ProcessClosePanelsLogic()
    {
        // Follows the same pattern as the show phase, but counts OnFinishClose.
        var inputsCount = _inputsToObserve.Count;
        var panelsFinishedClose = 0;
        
        for(int i = 0; i < _inputsToObserve.Count; i++)
        {
            var inputInfo = _inputsToObserve[i];
            inputInfo.Closed = false;
            inputInfo.Banner.OnFinishClose.Register(delegate()
            {
                panelsFinishedClose++;
                inputInfo.Closed = true;
            }, () => inputInfo.Closed);
            
            inputInfo.Banner.Close();
            
            if(_delayBetweenClosePanel > 0)
            {
                yield return new WaitForSeconds(_delayBetweenClosePanel);
            }
        }

        yield return new WaitWhile(()=> panelsFinishedClose < inputsCount);
        OnFinishClosePanels.Trigger();
    }

    private IEnumerator ProcessObserverInputLogic()
    {
        var inputsCount = _inputsToObserve.Count;
        // inputsPressed increases only when a banner raises OnFinishPress, not when the actions
        // are detected.
        var inputsPressed = 0;
        
        // Register event on pressed
        for(int i = 0; i < _inputsToObserve.Count; i++)
        {
            var inputInfo = _inputsToObserve[i];
            
            // Resetting the flags here makes a repeated run start with nothing counted as pressed.
            inputInfo.Pressed = false;
            inputInfo.Banner.OnFinishPress.Register(delegate()
            {
                inputsPressed++;
                inputInfo.Pressed = true;
            }, () => inputInfo.Pressed);

            for (int j = 0; j < inputInfo.InputActionsInfo.Count; j++)
            {
                inputInfo.InputActionsInfo[j].Pressed = false;
            }
        }
        
        _observeInput = true;
        // Polling runs on the holder as its own coroutine while this one waits for the count.
        _coroutineHolder.StartCoroutine(ObserveInputsRoutine());
        
        yield return new WaitWhile(()=> inputsPressed < inputsCount);
        
        // Clearing the flag ends the polling loop at its next check.
        _observeInput = false;
        OnPressedAllControls.Trigger();
    }

    /// <summary>
    /// Once per frame, checks every entry that is not yet finished and whose banner is not playing
    /// Pressed. Actions latch when seen, so they can be done on different frames. If an entry has
    /// an action marked NeedHoldToPressOthers, none of its actions is checked unless that action is
    /// active in the same pass. For example, with hold action A and button B, pressing B alone
    /// records nothing, while holding A and pressing B records both.
    /// </summary>
    private IEnumerator ObserveInputsRoutine()
    {
        while(_observeInput)
        {
            foreach(var inputInfo in _inputsToObserve)
            {
                if(inputInfo.Pressed || inputInfo.Banner.IsPressed)
                {
                    continue;
                }

                // Find returns the first flagged action, or null when none is flagged, and null
                // removes the hold requirement.
                var inputActionNeedHold = inputInfo.InputActionsInfo.Find(x => x.NeedHoldToPressOthers);
                
                for(int i = 0; i < inputInfo.InputActionsInfo.Count; i++)
                {
                    var inputActionInfo = inputInfo.InputActionsInfo[i];
                    
                    if(inputActionInfo.Pressed || !CheckNeedHoldInputActionIsValid(inputActionNeedHold))
                    {
                        continue;
                    }
                    
                    ProcessPressedInputActionLogic(inputActionInfo);
                }

                // When every action of the entry has latched, the banner starts its press. The
                // entry itself is marked pressed only later, by the banner's OnFinishPress
                // handler.
                if(inputInfo.InputActionsInfo.Exists(x => x.Pressed == false) == false)
                {
                    inputInfo.Banner.Press();
                    inputInfo.OnPlayerPressInputAction.Trigger();
                }
            }
            // Waiting deltaTime seconds resumes the loop about once per frame.
            yield return new WaitForSeconds(Time.deltaTime);
        }
    }
    
    /// <summary>
    /// Returns true when there is no hold action or when it is active. A button must be held. An
    /// axis must match its range: any non-zero value for Full, above zero for Positive, below zero
    /// for Negative.
    /// </summary>
    private bool CheckNeedHoldInputActionIsValid(ObserveInputInfo.InputActionInfo inputActionNeedHold)
    {
        if(inputActionNeedHold == null)
        {
            return true;
        }
        
        if(inputActionNeedHold.ControllerElementType == Rewired.ControllerElementType.Axis)
        {
            var axisValue = _player.GetAxis(inputActionNeedHold.ActionId);
            if(inputActionNeedHold.AxisRange == Rewired.AxisRange.Full && axisValue != 0f ||
               inputActionNeedHold.AxisRange == Rewired.AxisRange.Positive && axisValue > 0f ||
               inputActionNeedHold.AxisRange == Rewired.AxisRange.Negative && axisValue < 0f)
            {
                return true;
            }
        }
        else
        {
            if(_player.GetButton(inputActionNeedHold.ActionId))
            {
                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Uses the same test as the hold check but latches the result, so Pressed stays set until the
    /// observe phase resets it. For example, an axis value of -0.4 with range Positive leaves it
    /// unset.
    /// </summary>
    private void ProcessPressedInputActionLogic(ObserveInputInfo.InputActionInfo inputActionInfo)
    {
        if(inputActionInfo.ControllerElementType == Rewired.ControllerElementType.Axis)
        {
            var axisValue = _player.GetAxis(inputActionInfo.ActionId);
            
            if(inputActionInfo.AxisRange == Rewired.AxisRange.Full && axisValue != 0f ||
               inputActionInfo.AxisRange == Rewired.AxisRange.Positive && axisValue > 0f ||
               inputActionInfo.AxisRange == Rewired.AxisRange.Negative && axisValue < 0f)
            {
                inputActionInfo.Pressed = true;
            }
        }
        else
        {
            if(_player.GetButton(inputActionInfo.ActionId))
            {
                inputActionInfo.Pressed = true;
            }
        }
    }

#region DATA_STRUCTS
    
    [Serializable]
    public class ObserveInputInfo
    {
        [ReadOnly]
        public bool                             Pressed;
        
        [ReadOnly]
        public bool                             Showed;
        
        [ReadOnly]
        public bool                             Closed;

        public string                           PanelActionName;
        
        public string                           PanelActionTextKey = "GENERAL/EMPTY";
        
        public bool                             ShowTwoButtons;
        
        public string                           PanelActionNameButton2;
        
        public string                           PanelActionTextKey2 = "GENERAL/EMPTY";
        
        public List<InputActionInfo>            InputActionsInfo;
        
        public VoidGameEvent                    OnPlayerPressInputAction;
        
        /// <summary>
        /// Set by the create phase at run time and not saved with the asset.
        /// </summary>
        [NonSerialized]
        public GameTutorialObserverInputBannerInfo Banner;
        
        [Serializable]
        public class InputActionInfo
        {
            public string                       ActionId;
            
            public Rewired.ControllerElementType ControllerElementType;
            
            public Rewired.AxisRange            AxisRange;
            
            /// <summary>
            /// When this is set, the entry's other actions register only while this one is active.
            /// </summary>
            public bool                         NeedHoldToPressOthers;
            
            [ReadOnly]
            public bool                         Pressed;
        }
    }
    
#endregion
}
