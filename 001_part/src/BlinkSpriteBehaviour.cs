/*
 * Flashes a sprite by setting a "_FlashAmount" shader float on its renderer's material to 1 and
 * back to 0 for a set number of cycles. Start disables the component when the shared material
 * lacks that property. Blink restarts the flashing coroutine, and StopBlink or disabling the
 * component cuts it short and sets the flash back to 0.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class BlinkSpriteBehaviour : MonoBehaviour
{
    [SerializeField] private Color _color = Color.white;
    [SerializeField] private float _duration = 0.1f;
    [SerializeField] private int _amount = 1;
    [SerializeField] private float _interval = 0.5f;

    private SpriteRenderer _spriteRenderer;
    /// <summary>
    /// Set once in Start by VerifyCanBlink, and Blink refuses to run while it is false.
    /// </summary>
    private bool _canBlink;
    private bool _isBlinking;

    private void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void Start()
    {
        VerifyCanBlink();

        if (!_canBlink)
        {
            Debug.LogWarning("The material can't blink because don't has \"FlashAmount\" property.", gameObject);
            enabled = false;
        }
    }

    private void VerifyCanBlink()
    {
        if (_spriteRenderer.sharedMaterial && _spriteRenderer.sharedMaterial.HasProperty("_FlashAmount"))
        {
            _canBlink = true;
        }
    }

    [InspectorButton]
    public void Blink()
    {
        // A coroutine can't be started on an inactive object, so this returns early instead.
        if (!_canBlink || !gameObject.activeInHierarchy) { return; }

        // Any running blink is cancelled first, so repeated calls restart the sequence instead of
        // overlapping it.
        StopBlink();

        StartCoroutine(BlinkCoroutine());
    }

    public void StopBlink()
    {
        if (_isBlinking)
        {
            // This stops every coroutine on this behaviour, not only the blink.
            StopAllCoroutines();

            _isBlinking = false;

            //Set the flash to off
            _spriteRenderer.material.SetFloat("_FlashAmount", 0);
        }
    }

    private IEnumerator BlinkCoroutine()
    {
        _spriteRenderer.material.SetColor("FlashColor", _color);

        _isBlinking = true;

        for (int i = 0; i < _amount; i++)
        {
            float flashAmount = 1f;

            //Set the flash to on
            _spriteRenderer.material.SetFloat("_FlashAmount", flashAmount);

            // Realtime waits ignore Time.timeScale. With amount 2, duration 0.1 and interval 0.5,
            // the sprite is on for 0.1 s and off for 0.5 s, twice, ending after 1.2 s.
            yield return new WaitForSecondsRealtime( _duration);

            flashAmount = 0f;

            //Set the flash to off
            _spriteRenderer.material.SetFloat("_FlashAmount", flashAmount);

            yield return new WaitForSecondsRealtime(_interval);
        }

        _isBlinking = false;
    }

    #region Setters

    public void SetColor(Color color)
    {
        _color = color;
    }

    public void SetDuration(float duration)
    {
        _duration = duration;
    }

    public void SetAmount(int amount)
    {
        _amount = amount;
    }

    public void SetInterval(float interval)
    {
        _interval = interval;
    }

    #endregion

    /// <summary>
    /// Clears the flash so a disabled sprite isn't left lit in the middle of a blink.
    /// </summary>
    private void OnDisable() => StopBlink();
}
