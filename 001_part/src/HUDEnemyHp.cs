/*
 * Shows the name and hp bar of the last enemy passed to SetupAndShow. The slider spans 0 to that
 * enemy's MaxHp, starts empty, then tweens to its current hp. Each hp change restarts the tween,
 * and death stops it and hides the group. OnStartShowHpBar fires each time a bar is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HUDEnemyHp : MonoBehaviour
{
	[SerializeField] private GameObject _enemyHpInfoGroup;
	[SerializeField] private Slider _lifeSlider;
	[SerializeField] private Text _enemyName;
	[SerializeField] private Image _enemyIcon;
	[SerializeField] private Sprite _defaultIcon;
	[SerializeField] private float _changeHpSpeed = 3f;
	public VoidGameEvent OnStartShowHpBar;

	private EnemyBase _enemy;

	public void SetupAndShow(EnemyBase enemyBase)
	{
		// The listeners lapse once another enemy is shown, so only the last one drives the bar.
		_enemy = enemyBase;
		enemyBase.GetDamageableBehaviour().OnHpChange.Register(OnLifeChange, () => _enemy != enemyBase);
		
		enemyBase.GetDamageableBehaviour().OnDie.Register((info) => OnEnemyKilled(), () => _enemy != enemyBase);

		_lifeSlider.minValue = _lifeSlider.value = 0f;
		_lifeSlider.maxValue = enemyBase.GetDamageableBehaviour().MaxHp;

		// The name is uppercased, and the icon is always reset to the default sprite.
		_enemyName.text = enemyBase.Profile.FantasyName.ToUpper();
		_enemyIcon.sprite = _defaultIcon;
		ShowEnemyHp(enemyBase);
	}

	private void ShowEnemyHp(EnemyBase enemyBase)
	{
		_enemyHpInfoGroup.SetActive(true);
		OnStartShowHpBar.Trigger();

		// Like an hp change, this stops a tween left from an earlier enemy.
		OnLifeChange(enemyBase.GetDamageableBehaviour().Hp);
	}
	private void OnLifeChange(int currenLife)
	{
		// This stops every coroutine on this component, so any running tween ends before the new
		// one starts.
		StopAllCoroutines();
		StartCoroutine(ProcessLifeChange(currenLife));
	}

	private IEnumerator ProcessLifeChange(int currenLife)
	{
		// The target is clamped to the bar's range: MaxHp 10 and hp 12 give 10.
		float target = Mathf.Clamp(currenLife, _lifeSlider.minValue, _lifeSlider.maxValue);
		while (_lifeSlider.value != target)
		{
			yield return new WaitForEndOfFrame();
			float previous = _lifeSlider.value;
			_lifeSlider.value = iTween.FloatUpdate(previous, target, _changeHpSpeed);
			// The bar steps once per end of frame and snaps to the target when a frame with
			// elapsed time made no progress.
			if (_lifeSlider.value == previous && Time.deltaTime > 0f)
				_lifeSlider.value = target;
		}
	}

	private void OnEnemyKilled()
	{
		StopAllCoroutines();
		
		_enemyHpInfoGroup.SetActive(false);
	}
}
