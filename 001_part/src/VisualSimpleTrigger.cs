/*
 * An animation hook. Each time the sibling CustomTrigger fires, every AnimatorParamHelper in
 * _params writes its configured value to the animator. A helper whose parameter the animator lacks
 * stays disabled, and its entry is skipped without any message.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(CustomTrigger))]
public class VisualSimpleTrigger : VisualBase
{
    [SerializeField]
    protected List<AnimatorParamHelper> _params = new List<AnimatorParamHelper>();
    
    protected CustomTrigger _trigger;
    
    protected override void Awake()
    {
		// The callback is registered before base.Awake runs and before the helpers are set up.
		_trigger = GetComponent<CustomTrigger>();
		_trigger.OnTrigger.Register(Callback);
		

        base.Awake();
        
        // Setup runs after base.Awake and reads the inherited _animator field.
        foreach(var param in _params)
        {
            param.Setup(_animator);
        }

    }

	protected override void Start()
	{
        base.Start();
	}

	/// <summary>
	/// The collider that fired is ignored, so every hit sends the same values.
	/// </summary>
	private void Callback(Collider2D collider2D)
	{
	   
        foreach(var param in _params)
        {
            param.SendSignal();
        }
	}
}

[System.Serializable]
public class AnimatorParamHelper
{
    public enum ParamType
    {
        Bool        = 0,
        Int         = 1,
        Float       = 2,
        Trigger     = 3
    }
    
    public string       ParamName;
    public ParamType    CurrentType;
    
    public bool         BoolValue;
    
    public int          IntValue;
    
    public float        FloatValue;
    
    protected Animator  _animator;
    
    protected bool _enable;
    
    /// <summary>
    /// Allows sending only when an animator is given and it contains ParamName. With a null
    /// animator, _enable keeps its previous value, but SendSignal still returns early.
    /// </summary>
    public void Setup(Animator animator)
    {
        _animator = animator;
        
        if(_animator == null)
        {
            return;
        }
        
        if(_animator.ContainsParam(ParamName))
        {
            _enable = true;
            return;
        }
        
        _enable = false;
    }

    public void SendSignal()
    {
        // A missing animator or parameter makes this call do nothing.
        if(_animator == null || !_enable)
        {
            return;
        }

        switch(CurrentType)
        {
            case ParamType.Bool:
            {
                _animator.SetBool(ParamName, BoolValue);
                break;
            }
            case ParamType.Int:
            {
                _animator.SetInteger(ParamName, IntValue);
                break;
            }
            case ParamType.Float:
            {
                _animator.SetFloat(ParamName, FloatValue);
                break;
            }
            case ParamType.Trigger:
            {
                _animator.SetTrigger(ParamName);
                break;
            }
        }
    }
}
