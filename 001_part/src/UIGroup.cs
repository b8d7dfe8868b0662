/*
 * Drives one UI panel through show and close sequences, each firing start, before-finish, finish
 * and after-finish events in that order. Show blocks interaction, registers the group with the
 * UIManager, then plays an Animator state, runs a UIGroupAnimationScript coroutine, or waits until
 * the end of the frame, and interaction returns only when the finish events fire. Close first
 * closes child groups added through AddInternalGroup, newest first and one at a time, then runs
 * the matching close path. Missing animator or script settings log an error and fall back to the
 * frame-wait path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIGroup : MonoBehaviour
{
    [SerializeField] private string _id;
    /// <summary>
    /// When true, Start shows the group with no outside call.
    /// </summary>
    [SerializeField] private bool _showOnStart = false;
    [SerializeField] private UILayeredCanvasDefinition _layeredCanvasDefinition;
    [SerializeField] private UILayerDefinition _layerDefinition;
    [SerializeField] private UIGroupLayerSiblingsConfig _uiSiblingConfig;
    [SerializeField] private UIGroupAnimations _uiGroupAnimations;
    [SerializeField] private CanvasGroup _canvasGroup;
    [SerializeField] private RectTransform _rectTransform;
    [SerializeField] private Selectable _focusComponent;
    [SerializeField] private UIGroup _parentGroup;
    [SerializeField] private bool _blockInteractOnBackLayers = true;
    [SerializeField] private bool _blockInteractOtherGroupsInSameLayer = true;
    [SerializeField] private bool _changeFocusOnShow;

    public VoidGameEvent OnAwake;
    public UIGroupGameEvent OnStartShow;
    public UIGroupGameEvent BeforeOnFinishShow;
    public UIGroupGameEvent OnFinishShow;
    public UIGroupGameEvent AfterOnFinishShow;
    public UIGroupGameEvent OnStartClose;
    public UIGroupGameEvent BeforeOnFinishClose;
    public UIGroupGameEvent OnFinishClose;
    public UIGroupGameEvent AfterOnFinishClose;

    /// <summary>
    /// Child groups closed before this one; AddInternalGroup appends them and each child's
    /// finish-close handler removes it again.
    /// </summary>
    private List<UIGroup> _internalGroups = new List<UIGroup>();

    public string Id => _id;

    public UILayeredCanvasDefinition LayeredCanvasDefinition => _layeredCanvasDefinition;

    public UILayerDefinition LayerDefinition => _layerDefinition;

    public UIGroupLayerSiblingsConfig UiSiblingConfig => _uiSiblingConfig;

    public CanvasGroup CanvasGroup => _canvasGroup;

    public RectTransform RectTransform => _rectTransform;

    public Selectable FocusComponent => _focusComponent;

    public UIGroup ParentGroup => _parentGroup;

    public bool BlockInteractOnBackLayers => _blockInteractOnBackLayers;

    public bool BlockInteractOtherGroupsInSameLayer => _blockInteractOtherGroupsInSameLayer;

    public bool ChangeFocusOnShow => _changeFocusOnShow;


    private void Awake()
    {
        OnAwake.Trigger();
    }

    private void Start()
    {
        if (_showOnStart)
        {
            Show();
        }
    }

    [InspectorButton]
    public void Show()
    {
        // Interaction stays off until a finish callback of the chosen path turns it back on, so
        // the group takes no input while it animates.
        CanvasGroup.interactable = false;
        // Registration with the manager happens before any animation path, including the branch
        // taken outside play mode.
        UIManager.Instance.RegisterUIGroupOnLayer(this);
        // Outside play mode the animation type is ignored and the frame-wait path runs.
        if (!Application.isPlaying)
        {
            ProcessShowWithoutType();
            return;
        }

        switch (_uiGroupAnimations.Type)
        {
            case UIGroupAnimations.AnimationType.Animator:
                ProcessShowWithAnimationType();
                break;
            case UIGroupAnimations.AnimationType.Script:
                ProcessShowWithScriptType();
                break;
            case UIGroupAnimations.AnimationType.None:
                ProcessShowWithoutType();
                break;
            default:
                // Reached only for an AnimationType value outside the three declared members.
                throw new ArgumentOutOfRangeException();
        }
    }

    private void ProcessShowWithAnimationType()
    {
        // In Animator mode any assigned animation script is disabled.
        if (_uiGroupAnimations.Script != null)
        {
            _uiGroupAnimations.Script.enabled = false;
        }

        // Needs both an AnimatorManager and a non-empty show state name; otherwise an error is
        // logged and the frame-wait path runs.
        if (_uiGroupAnimations.AnimatorManager != null && !_uiGroupAnimations.ShowAnimationStateName.Equals(""))
        {
            OnStartShow.Setup(this);
            OnStartShow.Trigger();

            // Shared by the finish callback and the condition passed as the second argument; it
            // turns true once the callback has run.
            bool finishShow = false;
            _uiGroupAnimations.AnimatorManager.RegisterOnFinishAnimation(_uiGroupAnimations.ShowAnimationStateName,
                () =>
                {
                    // Interaction returns before the finish events, so their listeners already see
                    // an interactable group.
                    _canvasGroup.interactable = true;
                    finishShow = true;

                    BeforeOnFinishShow.Setup(this);
                    BeforeOnFinishShow.Trigger();

                    OnFinishShow.Setup(this);
                    OnFinishShow.Trigger();

                    AfterOnFinishShow.Setup(this);
                    AfterOnFinishShow.Trigger();
                }, () => finishShow);
            // Play comes after registration, so the finish callback is in place before the state
            // starts.
            _uiGroupAnimations.AnimatorManager.Play(_uiGroupAnimations.ShowAnimationStateName);
            return;
        }

        Debug.LogError("UIGroup with Animation Type Animator without Animator definitions");
        ProcessShowWithoutType();
    }

    private void ProcessShowWithScriptType()
    {
        // In Script mode the AnimatorManager is deactivated.
        if (_uiGroupAnimations.AnimatorManager != null)
        {
            _uiGroupAnimations.AnimatorManager.SetActive(false);
        }

        if (_uiGroupAnimations.Script != null)
        {
            bool finishedShow = false;
            // The start relay forwards the group the script reports, while the finish relay below
            // always passes this group.
            _uiGroupAnimations.Script.OnStartShow.Register(
                (group) =>
                {
                    OnStartShow.Setup(group);
                    OnStartShow.Trigger();
                },
                () => finishedShow);
            _uiGroupAnimations.Script.OnFinishShow.Register(
                (group) =>
                {
                    _canvasGroup.interactable = true;
                    finishedShow = true;
                    BeforeOnFinishShow.Setup(this);
                    BeforeOnFinishShow.Trigger();

                    OnFinishShow.Setup(this);
                    OnFinishShow.Trigger();

                    AfterOnFinishShow.Setup(this);
                    AfterOnFinishShow.Trigger();
                }, () => finishedShow);
            // The coroutine runs on this component; interaction returns only when the script
            // triggers its OnFinishShow.
            StartCoroutine(_uiGroupAnimations.Script.ShowRoutine(this));
            return;
        }

        Debug.LogError(
            "UIGroup with Animation Type Script without Script definitions");
        ProcessShowWithoutType();
    }

    private void ProcessShowWithoutType()
    {
        // The no-animation paths still use a coroutine so the finish events can wait for the end
        // of the frame.
        StartCoroutine(nameof(ProcessShowWithoutTypeRoutine));
    }

    IEnumerator ProcessShowWithoutTypeRoutine()
    {
        OnStartShow.Setup(this);
        OnStartShow.Trigger();

        // Finish events come at the end of the current frame, after start listeners have run.
        yield return new WaitForEndOfFrame();

        _canvasGroup.interactable = true;
        BeforeOnFinishShow.Setup(this);
        BeforeOnFinishShow.Trigger();

        OnFinishShow.Setup(this);
        OnFinishShow.Trigger();

        AfterOnFinishShow.Setup(this);
        AfterOnFinishShow.Trigger();
    }

    [InspectorButton]
    public void Close()
    {
        StartCoroutine(nameof(CloseGroupRoutine));
    }


    private IEnumerator CloseGroupRoutine()
    {
        // No close path restores interaction; only the finish of a later Show turns it back on.
        _canvasGroup.interactable = false;
        //Desativa todos os grupos internos no QUADRO
        if (_internalGroups.Count > 0)
        {
            // Walks backwards because each child's finish-close handler from AddInternalGroup
            // removes it from this list; with three children, closing index 2 removes that entry
            // and the loop moves to index 1 without skipping any.
            for (int i = _internalGroups.Count - 1; i >= 0; i--)
            {
                bool finished = false;
                var d = _internalGroups[i];
                // Each child must report finish-close before the next one closes, so children
                // close strictly in turn; a child that never finishes halts this close.
                d.OnFinishClose.Register((igroup) => { finished = true; },
                    () => { return finished; });
                d.Close();

                yield return new WaitWhile(() => finished == false);
            }
        }

        // Runs only after every child has finished closing.
        switch (_uiGroupAnimations.Type)
        {
            case UIGroupAnimations.AnimationType.Animator:
                ProcessCloseWithAnimationType();
                break;
            case UIGroupAnimations.AnimationType.Script:
                ProcessCloseWithScriptType();
                break;
            case UIGroupAnimations.AnimationType.None:
                ProcessCloseWithoutType();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void ProcessCloseWithAnimationType()
    {
        // Needs an AnimatorManager and a non-empty close state name, otherwise logs and uses the
        // frame-wait path.
        if (_uiGroupAnimations.AnimatorManager != null && !_uiGroupAnimations.CloseAnimationStateName.Equals(""))
        {
            OnStartClose.Setup(this);
            OnStartClose.Trigger();

            bool finishClose = false;
            _uiGroupAnimations.AnimatorManager.RegisterOnFinishAnimation(_uiGroupAnimations.CloseAnimationStateName,
                () =>
                {
                    BeforeOnFinishClose.Setup(this);
                    BeforeOnFinishClose.Trigger();

                    OnFinishClose.Setup(this);
                    OnFinishClose.Trigger();

                    AfterOnFinishClose.Setup(this);
                    AfterOnFinishClose.Trigger();

                    // Unlike the show path, the flag is set after the three finish events.
                    finishClose = true;
                }, () => finishClose);
            _uiGroupAnimations.AnimatorManager.Play(_uiGroupAnimations.CloseAnimationStateName);
            return;
        }

        Debug.LogError("UIGroup with Animation Type Animator without Animator definitions");
        ProcessCloseWithoutType();
    }

    private void ProcessCloseWithScriptType()
    {
        // Unlike show, the script close path leaves the AnimatorManager as it is.
        if (_uiGroupAnimations.Script != null)
        {
            bool finishedClose = false;
            _uiGroupAnimations.Script.OnStartClose.Register(
                (group) =>
                {
                    OnStartClose.Setup(group);
                    OnStartClose.Trigger();
                },
                () => finishedClose);
            _uiGroupAnimations.Script.OnFinishClose.Register(
                (group) =>
                {
                    BeforeOnFinishClose.Setup(this);
                    BeforeOnFinishClose.Trigger();

                    OnFinishClose.Setup(this);
                    OnFinishClose.Trigger();

                    AfterOnFinishClose.Setup(this);
                    AfterOnFinishClose.Trigger();

                    finishedClose = true;
                }, () => finishedClose);
            // Both this close and any parent waiting on it complete only when the script triggers
            // OnFinishClose.
            StartCoroutine(_uiGroupAnimations.Script.CloseRoutine(this));
            return;
        }

        Debug.LogError(
            "UIGroup with Animation Type Script without Script definitions");
        ProcessCloseWithoutType();
    }

    private void ProcessCloseWithoutType()
    {
        StartCoroutine(nameof(ProcessCloseWithoutTypeRoutine));
    }

    IEnumerator ProcessCloseWithoutTypeRoutine()
    {
        OnStartClose.Setup(this);
        OnStartClose.Trigger();

        yield return new WaitForEndOfFrame();

        BeforeOnFinishClose.Setup(this);
        BeforeOnFinishClose.Trigger();

        OnFinishClose.Setup(this);
        OnFinishClose.Trigger();

        AfterOnFinishClose.Setup(this);
        AfterOnFinishClose.Trigger();
    }

    /// <summary>
    /// Links a child so this group's next Close closes it first; the handler removes the child
    /// whenever it finishes closing, whether closed by this group or on its own.
    /// </summary>
    public void AddInternalGroup(UIGroup internalGroup)
    {
        _internalGroups.Add(internalGroup);
        bool finishedClose = false;
        internalGroup.OnFinishClose.Register((group) =>
            {
                finishedClose = true;
                OnFinishCloseInternalGroup(group);
            },
            () => finishedClose);
    }

    public void OnFinishCloseInternalGroup(UIGroup internalGroup)
    {
        // List.Remove drops only the first match and does nothing if the group is absent.
        _internalGroups.Remove(internalGroup);
    }

    /// <summary>
    /// Takes effect on the next Animator-type Show; an empty name makes that show log an error and
    /// use the frame-wait path.
    /// </summary>
    public void ChangeShowUIGroupAnimationWithAnimator(string showAnimationState)
    {
        _uiGroupAnimations.ShowAnimationStateName = showAnimationState;
    }

    /// <summary>
    /// Used by the next Animator-type Close; an empty name falls back to the frame-wait path.
    /// </summary>
    public void ChangeCloseUIGroupAnimationWithAnimator(string closeAnimationState)
    {
        _uiGroupAnimations.CloseAnimationStateName = closeAnimationState;
    }
}
