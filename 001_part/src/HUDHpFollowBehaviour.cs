/*
 * Floating hp bar that tracks a world object in canvas anchor space and fades in and out through
 * its CanvasGroup. Setup caches the components and the target and must run before LateUpdate can
 * follow anything. ChangeHp updates the slider and turns always-show on at or below the critical
 * hp. Otherwise the bar shows for _showTime seconds before LateUpdate starts the fade out. Show
 * and Hide are started and stopped by name, so those string literals must match the method names.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
[RequireComponent(typeof(RectTransform))]
public class HUDHpFollowBehaviour : MonoBehaviour
{
	[SerializeField] private bool _alwaysShow = false;
	[SerializeField] private float _showTime = 2f;
	[SerializeField] private float _fadeSpeed = 2f;
	[SerializeField] private Vector2 _positionOffset;
	[SerializeField] private Slider _hpSlider;
	
	
	[SerializeField] private bool _alwaysShowInCriticalStage = true;
	[SerializeField] private int _hpForCriticalStage = 2;
	
	private float _timeShowing;
	private CanvasGroup _canvasGroup;
	private RectTransform _rectTransform;
	private Transform _objTransform;
	
	private bool _isShowing;


	public void Setup(Transform objTransform, int objLifes, int objMaxLifes)
	{
		_canvasGroup = GetComponent<CanvasGroup>();
		_rectTransform = GetComponent<RectTransform>();
		_objTransform = objTransform;	
		_hpSlider.maxValue = objMaxLifes;
		_hpSlider.value = objLifes;
	}

	private void LateUpdate()
	{
		// With no target, the bar is cut to alpha 0 at once, with no fade.
		if (_objTransform == null)
		{
			if (_isShowing)
			{
				_canvasGroup.alpha = 0f;
				_isShowing = false;
			}
			
			return;
		}
		
		// Always-show holds only while hp is above 0; at 0 the timed hide path applies.
		if (_alwaysShow && _hpSlider.value > 0)
		{
			if (!_isShowing)
			{
				// Show sets _isShowing in the same frame, so this restart happens once rather than
				// every frame.
				StopCoroutine("Hide");
				StartCoroutine("Show");
			}

			FollowObj();
			
			return;
		}
		
		
		if (_isShowing)
		{
			FollowObj();
			
			_timeShowing += Time.deltaTime;

			if (_timeShowing >= _showTime)
			{
				_timeShowing = 0f;

				StopCoroutine("Show");
				StartCoroutine("Hide");
			}
		}
	}

	private void FollowObj()
	{
		Vector2 position = ToolBox.ConvertWorlPositionToCanvasPosition(_objTransform.position.ToVector2() + _positionOffset);
            
		// Setting both anchors to one point places the bar at that normalized canvas position. The
		// offset is added in world space before conversion.
		_rectTransform.anchorMin = position;
		_rectTransform.anchorMax = position;
	}

	private IEnumerator Hide()
	{		
		if (_isShowing)
		{
			float velocity = 0f;

			while (_canvasGroup.alpha > 0f)
			{
				velocity += Time.deltaTime * _fadeSpeed;
				// velocity grows by _fadeSpeed per second, so with _fadeSpeed 2 the fade takes
				// about 0.5 seconds. _isShowing stays true until alpha reaches 0.
				_canvasGroup.alpha = Mathf.Lerp(1f, 0f, velocity);
				
				
				yield return new WaitForEndOfFrame();
			}
			
			_isShowing = false;
		}
	}

	private IEnumerator Show()
	{		
		// Calling Show while already showing restarts the show timer and restores full alpha.
		if (_isShowing)
		{
			_timeShowing = 0f;
			_canvasGroup.alpha = 1f;
		}
		else
		{	
			_isShowing = true;
			
			float velocity = 0f;
			while (_canvasGroup.alpha < 1f)
			{
				velocity += Time.deltaTime * _fadeSpeed;
				_canvasGroup.alpha = Mathf.Lerp(0f, 1f, velocity);

				yield return new WaitForEndOfFrame();
			}
		}
	}

	public void ChangeHp(int currentHp)
	{
		_hpSlider.value = currentHp;
		
		if (_alwaysShowInCriticalStage)
		{
			if (currentHp <= _hpForCriticalStage)
			{
				// With _hpForCriticalStage 2, hp 2 keeps the bar shown and hp 3 returns it to
				// timed showing.
				_alwaysShow = true;
			}
			else
			{
				_alwaysShow = false;
			}
		}
		
		if(!_alwaysShow)
		{
			StopCoroutine("Hide");
			StartCoroutine("Show");
		}
	}
}
