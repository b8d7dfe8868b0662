/*
 * An on-screen pointer shown by a tutorial object. Setup toggles its label and its button hint,
 * SetLocalizeKey gives the label and its shadow the same term, and SetBtnIndicationAction chooses
 * which action's button image is shown.
 */
using UnityEngine;

public class PointingObject : MonoBehaviour
{
	[SerializeField]
	private I2.Loc.Localize		_localize;

	[SerializeField]
	private I2.Loc.Localize		_shadowLocalize;
	
	[SerializeField]
	private GameObject			_btnIndication;
	
	[SerializeField]
	private ButtonAxisImageMapper _buttonAxisImageMapper;
	
	public void Setup(bool showLocalize, bool showBtnIndication)
	{
		_localize.gameObject.SetActive(showLocalize);
		_btnIndication.SetActive(showBtnIndication);
	}
	
	public void SetLocalizeKey(string key)
	{
		_localize.SetTerm(key);
		_shadowLocalize.SetTerm(key);
	}
	
	public void SetBtnIndicationAction(string action)
	{
		_buttonAxisImageMapper.UpdateAction(action);
	}
	
	#region ANIMATION_EVENTS
	
	public VoidGameEvent OnFinishTutorial;
	
	/// <summary>
	/// Disabling destroys the object, so a hidden pointer, including one whose parent is
	/// deactivated, cannot be shown again.
	/// </summary>
	private void OnDisable()
	{
		Destroy(gameObject);
	}
	
	#endregion
}
