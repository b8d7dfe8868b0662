/*
 * Moves a spotlight enemy through Enter, Searching, Desactive, Alert and Exit states and
 * broadcasts each change by name. After its entry path it either joins an active alarm or fades
 * its light in, starts rotating and watches its field of view. A hero entering the light while it
 * is Searching makes the light blink, then raises the alarm or puts this enemy on alert directly.
 * A strike while Searching switches it off for a delay before it restarts. Alarm changes and the
 * path-end event move it to Alert or Exit.
 */
using System.Collections;
using DynamicLight2D;
using UnityEngine;

public class EnemySpotlight : EnemyBase
{
	[SerializeField]
	private float _delayAfterBeHit = 5f;

	[SerializeField]
	private float _timeToActiveLight = 2f;

	[SerializeField]
	private Color _lightColorBeforeActive = Color.blue;

	[SerializeField]
	private Color _lightColorAfterActive = Color.white;

	[SerializeField]
	private Color _lightBlinkColor = Color.red;

	[SerializeField]
	private float _delayAfterFindPlayer = 0.5f;

	[SerializeField]
	private float _lightBlinkSpeed = 10f;

	private float _maxLightSize;

	[SerializeField]
	private float _minAlpha;

	[SerializeField]
	private DynamicLight _dynamicLight;

	[SerializeField]
	private RotateBehaviour _rotateBehaviour;

	[SerializeField]
	private TemporalStateGlobalEvent _alarmStateGlobal;

	[SerializeField]
	private StringGameEvent _onStateChange;

	[SerializeField]
	private VoidGameEvent _onAlarmDesactive;

	private EnemySpotlightState _currentState = EnemySpotlightState.Enter;

	public EnemySpotlightState CurrentState => _currentState;

	protected override void OnEnable()
	{
		base.OnEnable();
		// The radius the light has when the object is enabled is the size the fade-in grows back
		// to.
		_maxLightSize = _dynamicLight.LightRadius;
	}

	public void OnStrike(IStrikeObject strikeObject, StrikeInfo strikeInfo)
	{
		if (_currentState == EnemySpotlightState.Searching)
		{
			StartCoroutine(StrikeEnemyRoutine());
		}
	}

	[InspectorButton]
	public void OnFinishEntryPath()
	{
		if (_alarmStateGlobal != null && _alarmStateGlobal.IsActivate())
		{
			AlertEnemyRoutine();
		}
		else
		{
			StartEnemyRoutine();
		}
	}

	[InspectorButton]
	private void StartEnemyRoutine()
	{
		StartCoroutine("EnableLightRoutine");
		Searching();
	}

	private IEnumerator EnableLightRoutine()
	{
		float targetAlpha = 0f;
		_dynamicLight.LightMaterial.color = _lightColorBeforeActive.WithAlpha(targetAlpha);
		_dynamicLight.LightRadius = 0f;
		// Both increments are applied once per fixed step. With a 0.02 s step and 2 s activation,
		// alpha rises 0.01 per step, so the fade takes about 100 steps and the radius ends near
		// its captured size.
		float incrementAlphaSpeed = Time.fixedDeltaTime / _timeToActiveLight;
		float incrementLightRadiusSpeed = _maxLightSize * (Time.fixedDeltaTime / _timeToActiveLight);
		while (_dynamicLight.LightMaterial.color.a < 1f)
		{
			yield return new WaitForFixedUpdate();
			targetAlpha = _dynamicLight.LightMaterial.color.a + incrementAlphaSpeed;
			// Alpha never goes below _minAlpha, so the light jumps straight to that floor on the
			// first step.
			if (targetAlpha >= _minAlpha)
			{
				_dynamicLight.LightMaterial.color = _dynamicLight.LightMaterial.color.WithAlpha(targetAlpha);
			}
			else
			{
				_dynamicLight.LightMaterial.color = _dynamicLight.LightMaterial.color.WithAlpha(_minAlpha);
			}
			_dynamicLight.LightRadius += incrementLightRadiusSpeed;
		}
		_dynamicLight.LightMaterial.color = _lightColorAfterActive;
		// Events restart and the trigger is subscribed only after the fade completes, so the hero
		// cannot be spotted while the light is still fading in.
		_dynamicLight.StopEvents();
		_dynamicLight.StartEvents();
		_dynamicLight.OnEnterFieldOfView += OnLightTrigger;
	}

	private IEnumerator StrikeEnemyRoutine()
	{
		Desactive();
		yield return new WaitForSeconds(_delayAfterBeHit);
		StartEnemyRoutine();
	}

	private void Desactive()
	{
		SetState(EnemySpotlightState.Desactive);
		_dynamicLight.StopEvents();
		_rotateBehaviour.StopRotate();
		_dynamicLight.OnEnterFieldOfView -= OnLightTrigger;
	}

	private void Searching()
	{
		SetState(EnemySpotlightState.Searching);
		_dynamicLight.StartEvents();
		_rotateBehaviour.StartRotate();
	}

	private void SetState(EnemySpotlightState state)
	{
		if (_currentState != state)
		{
			_currentState = state;
			_onStateChange.Setup(state.ToString());
			_onStateChange.Trigger();
		}
	}

	private void OnLightTrigger(GameObject go, DynamicLight light)
	{
		// Detection starts only for a hero seen while the spotlight is Searching.
		if (go.GetComponent<HeroController>() != null && _currentState == EnemySpotlightState.Searching)
		{
			StartCoroutine(FindPlayerRoutine());
		}
	}

	private IEnumerator FindPlayerRoutine()
	{
		_dynamicLight.StopEvents();
		_dynamicLight.OnEnterFieldOfView -= OnLightTrigger;
		_rotateBehaviour.StopRotate();
		// BlinkLight is started by name so that the string-based StopCoroutine after the delay can
		// end it.
		StartCoroutine("BlinkLight");
		yield return new WaitForSeconds(_delayAfterFindPlayer);
		StopCoroutine("BlinkLight");
		_dynamicLight.LightMaterial.color = _lightColorAfterActive;
		// Without an alarm asset this enemy goes on alert by itself; with one, it goes on alert
		// only if the alarm actually activated.
		if (_alarmStateGlobal == null)
		{
			AlertEnemyRoutine();
		}
		else
		{
			_alarmStateGlobal?.TryActiveState();
			if (_alarmStateGlobal.IsActivate())
			{
				AlertEnemyRoutine();
			}
		}
	}

	private IEnumerator BlinkLight()
	{
		_dynamicLight.LightMaterial.color = _lightBlinkColor.WithAlpha(1f);
		float blinkSpeed = _lightBlinkSpeed * Time.fixedDeltaTime;
		// Alpha bounces between 0 and 1. At speed 10 and a 0.02 s step it changes by 0.2 per step,
		// so each sweep takes five steps.
		while (true)
		{
			if ((_dynamicLight.LightMaterial.color.a >= 1f && blinkSpeed > 0f) || (_dynamicLight.LightMaterial.color.a <= 0f && blinkSpeed < 0f))
			{
				blinkSpeed *= -1f;
			}
			yield return new WaitForFixedUpdate();
			_dynamicLight.LightMaterial.color = _dynamicLight.LightMaterial.color.WithAlpha(_dynamicLight.LightMaterial.color.a + blinkSpeed);
		}
	}

	private void AlertEnemyRoutine()
	{
		// Stopping all coroutines halts any fade-in, blink or strike delay, so none of them can
		// restart searching afterwards.
		StopAllCoroutines();
		SetState(EnemySpotlightState.Alert);
		_dynamicLight.StopEvents();
		_dynamicLight.OnEnterFieldOfView -= OnLightTrigger;
		_rotateBehaviour.StopRotate();
	}

	public void OnBackToSearch()
	{
		if (_currentState != EnemySpotlightState.Exit)
		{
			StartEnemyRoutine();
		}
	}

	public void OnAlarmChange(GlobalEventInfo eventInfo)
	{
		// Alarm changes are ignored while the spotlight is entering or leaving along its path.
		if (_currentState == EnemySpotlightState.Enter || _currentState == EnemySpotlightState.Exit)
		{
			return;
		}
		if (_alarmStateGlobal != null && _alarmStateGlobal.IsActivate())
		{
			// A spotlight that is Searching keeps searching when the alarm turns on; Desactive or
			// Alert switches to Alert.
			if (CurrentState != EnemySpotlightState.Searching)
			{
				AlertEnemyRoutine();
			}
		}
		else
		{
			// An inactive alarm is only announced through the void event; the state is not changed
			// here.
			_onAlarmDesactive.Trigger();
		}
	}

	public void OnStartEndPath()
	{
		SetState(EnemySpotlightState.Exit);
	}
}
