/*
 * A scene object that joins the tutorial once it is inside level limits. It checks each frame
 * until its renderer passes AutoCorrectLevelLimits.InsideLimits, then hands itself to
 * GameTutorialController if one exists. After that, CompleteTutorial forwards to
 * OnCompleteTutorial. CreatePointing spawns a PointingObject that receives this object's
 * OnFinishTutorial.
 */
using System;
using UnityEngine;

public class TutorialObject : MonoBehaviour
{
	/// <summary>
	/// It is created in code and not serialized, so listeners can only be added at run time.
	/// </summary>
	[NonSerialized]
	public VoidGameEvent		OnCompleteTutorial = new VoidGameEvent();
	
	[SerializeField]
	private TutorialObserverObjectType	_observerObjectType;

	public TutorialObserverObjectType ObserverObjectType { get { return _observerObjectType; } }
	
	[SerializeField]
	private PointingObject		_pointingPrefab;
	
	[SerializeField]
	private Transform			_pointingPivor;
	
	[SerializeField]
	private Vector3				_pivorOffset;
	
	[SerializeField]
	private bool				_showBtnIndication;
	
	[SerializeField]
	private	string				_actionName;
	
	[SerializeField]
	private bool				_showLocalize;
	
	[SerializeField]
	private string				_localizeTextKey;

	[SerializeField]
	private Renderer			_objectRenderer;
	
	public VoidGameEvent		OnFinishTutorial;
	
	private bool				_enabled;
	
	private void OnEnable()
	{
		// Each enable starts unregistered, so enabling the object again registers it with the
		// controller again.
		_enabled = false;
		TryEnableTutorialObject();
	}
	
	private void Update()
	{
		if(_enabled)
		{
			// Once the object is registered, the per-frame check stops.
			return;
		}
		
		TryEnableTutorialObject();
	}
	
	private void TryEnableTutorialObject()
	{
		if(!AutoCorrectLevelLimits.InsideLimits(_objectRenderer, false))
		{
			return;
		}
		
		EnableTutorialObject();
	}
	
	private void EnableTutorialObject()
	{
		// The flag is set even when no controller exists, so the check is not retried.
		_enabled = true;
		if(GameTutorialController.TryGetInstance(out var tutorialController))
		{
			tutorialController.OnEnableTutorialObject(this);
		}
	}
	
	public void CompleteTutorial()
	{
		// Calls made before registration are ignored.
		if(!_enabled)
		{
			return;
		}
		
		OnCompleteTutorial.Trigger();
	}
	
	public void CreatePointing()
	{
		var pointingObj = Instantiate(_pointingPrefab);
		// Placed at the pivot plus a world-space offset and then parented. Assigning
		// transform.parent keeps that world position.
		pointingObj.transform.position = _pointingPivor.position + _pivorOffset;
		pointingObj.transform.parent = _pointingPivor;

		pointingObj.Setup(_showLocalize, _showBtnIndication);
		pointingObj.SetLocalizeKey(_localizeTextKey);
		pointingObj.SetBtnIndicationAction(_actionName);
		
		// Forwards this object's finish event to the pointer. The second lambda reports when the
		// pointer is gone or inactive.
		OnFinishTutorial.Register(delegate()
		{
			pointingObj.OnFinishTutorial.Trigger();
		}, () => pointingObj == null || pointingObj.isActiveAndEnabled == false);
	}
}
