/*
 * Plays a looping outline effect on a sprite by swapping in a per-object copy of a material and
 * driving its progress from a coroutine. With AutoPlay, or after StartEffect, the next
 * OnWillRenderObject stores the sprite's material, swaps in the copy and starts
 * ApplyShaderProgress. With AutoPlay, OnEnable starts the routine again for an effect already
 * applied. EndEffect puts the stored material back and stops the routine.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class RacketableShaderController : MonoBehaviour
{
	[SerializeField] public Material RacketableMaterial;
	[SerializeField] public bool AutoPlay = true;

	[Range(0, 0.05f)]
	[SerializeField] public float ProgressPerFrame = 0.005f;

    [Range(0, 0.5f)]
    [SerializeField] public float EffectSize = 0.2f;

    [Range(1, 10)]
    [SerializeField] public int Repetitions = 1;

    [SerializeField] public Color OutlineColor = new Color(0f, 1f, 0.796f, 1f);
    [SerializeField] public Color SecondaryOutlineColor = new Color(1, 1, 1, 1);

    [SerializeField] public float DelayAfterRepetition = 0.2f;
    [SerializeField] public float DelayToStart;
    [SerializeField] public bool DebugLog;

    private float _progress;

    private Material _oldMaterial;
    private SpriteRenderer _spriteRenderer;
    private bool _materialAdded;
    private bool _manualyStarted;
    private Coroutine _effectRoutine;

    void Start()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        // The copy keeps property writes on this object instead of the shared asset.
        RacketableMaterial = new Material(RacketableMaterial);
		}

    [InspectorButton]
    public void StartEffect()
    {
        // Clearing _materialAdded lets the next OnWillRenderObject apply the effect again, even
        // without AutoPlay.
        _progress = 0;
        _materialAdded = false;
        _manualyStarted = true;
    }

    void OnEnable()
	{
        if (!AutoPlay || !_materialAdded) return;

        // A routine handle means the copy is already on the renderer, so the stored original is
        // not replaced by it.
        if (_effectRoutine == null)
            _oldMaterial = _spriteRenderer.material;
        _spriteRenderer.material = RacketableMaterial;
        _effectRoutine = StartCoroutine(ApplyShaderProgress());
    }

    private void OnWillRenderObject()
    {
        // Once applied, the effect is not applied again until StartEffect clears the flag.
        if (_materialAdded) return;
        if (!AutoPlay && !_manualyStarted) return;

        _manualyStarted = false;
        if (DebugLog)
            Debug.Log("OnWillRenderObject");
        _materialAdded = true;
        _progress = 0;
        if (_effectRoutine == null)
            _oldMaterial = _spriteRenderer.material;
        _spriteRenderer.material = RacketableMaterial;
        // Stops an earlier routine so only one writes the progress.
        if (_effectRoutine != null)
            StopCoroutine(_effectRoutine);
        _effectRoutine = StartCoroutine(ApplyShaderProgress());
    }

    IEnumerator ApplyShaderProgress()
    {
        if(DebugLog)
            Debug.Log($"Waiting for {DelayToStart} seconds");

        yield return new WaitForSeconds(DelayToStart);

		while (true)
        {
            // Waits about one frame's length per step, so ProgressPerFrame 0.005 takes about 200
            // steps per pass.
            yield return new WaitForSeconds(Time.deltaTime);

            _progress += ProgressPerFrame;
            _spriteRenderer.material.SetFloat("_Size", EffectSize);
            _spriteRenderer.material.SetColor("_TintColor", OutlineColor);
            _spriteRenderer.material.SetColor("_SecondaryOutlineColor", SecondaryOutlineColor);

            // Only the fraction is sent: _progress 1.25 sends 0.25, a quarter into the second
            // repetition.
            _spriteRenderer.material.SetFloat("_Progress", _progress % 1f);
            if(DebugLog)
                Debug.Log($"Shader progress: {_progress % 1f}");

            // After Repetitions passes (3 gives _progress ≥ 3), progress resets and waits
            // DelayAfterRepetition; the loop never ends by itself.
            if (_progress >= Repetitions)
            {
				_progress = 0;
				yield return new WaitForSeconds(DelayAfterRepetition);
			}
        }
    }

    [InspectorButton]
    public void EndEffect()
    {
        _progress = 0;
        _spriteRenderer.material.SetFloat("_Progress", 0);
        // _materialAdded stays true, so rendering does not reapply the effect until StartEffect,
        // though with AutoPlay a later OnEnable does.
        _spriteRenderer.material = _oldMaterial;
        if (_effectRoutine != null)
        {
            StopCoroutine(_effectRoutine);
            _effectRoutine = null;
        }
    }
}
