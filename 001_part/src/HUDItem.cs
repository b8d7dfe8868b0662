/*
 * Item slot whose slider shows whether an item is held and, while a power-up is active, its
 * remaining time. AddItem fills the slot and stops any running countdown. The countdown sets the
 * slider to 1 minus the normalized effect time each frame, so 0.25 elapsed shows 0.75, and empties
 * it when the power-up ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HUDItem : MonoBehaviour
{
	[SerializeField] private Image _bgImage;
	[SerializeField] private Image _fillImage;
	[SerializeField] private Slider _slider;

	public void Setup(Sprite itemBgSprite)
	{
		_slider.value = 0f;
		_bgImage.sprite = itemBgSprite;
	}
	
	public void AddItem(Sprite sprite)
	{
		StopAllCoroutines();
		_slider.value = 1f;
		_fillImage.sprite = sprite;
	}

	public void UsePowerUp(PowerUp powerUp)
	{
		StartCoroutine(ProcessPowerUpUse(powerUp));
	}

	private IEnumerator ProcessPowerUpUse(PowerUp powerUp)
	{
		while (powerUp.IsActived)
		{			
			_slider.value = 1f - powerUp.CurrentNormalizedEffectTime;
			yield return null;
		}
		_slider.value = 0f;
	}
}
