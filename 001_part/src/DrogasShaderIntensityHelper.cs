/*
 * Fades a float named "_intensity" on every material of a ShaderEvent. The value goes up from 0 to
 * 1 over _activeTime and back down over _desactiveTime, changing once per physics step.
 * StartDrogasShader puts the shader back and runs the fade-in. FinishDrogasShader runs the
 * fade-out, which removes the shader at its end and sets the materials back to 1, as OnDisable
 * also does.
 */
using System.Collections;
using UnityEngine;

public class DrogasShaderIntensityHelper : MonoBehaviour
{
    [SerializeField]
    private float _activeTime = 1f;
    [SerializeField]
    private float _desactiveTime = 1f;

    [SerializeField]
    private ShaderEvent _shaderEvent;

    /// <summary>
    /// Puts the shader on the stack once, resets to zero and stops both routines, so a fade-out
    /// cannot override the fade-in.
    /// </summary>
    public void StartDrogasShader()
    {
        _shaderEvent.RemoveShader();
        _shaderEvent.AddShader();
        UpdateShaderEventValues(0f);
        // Unity's StopCoroutine by name only stops coroutines started by name, so both routines
        // must keep being started with nameof.
        StopCoroutine(nameof(FinishDrogasShaderRoutine));
        StopCoroutine(nameof(StartDrogasShaderRoutine));
        StartCoroutine(nameof(StartDrogasShaderRoutine));
    }

    private void UpdateShaderEventValues(float value)
    {
        foreach (Material item in _shaderEvent.ShaderMaterials)
        {
            // Values outside 0..1 are clamped. For example, the fade-in's last step can reach 1.02
            // and is written as 1.
            item.SetFloat("_intensity", Mathf.Clamp(value, 0, 1));
        }
    }

    private IEnumerator StartDrogasShaderRoutine()
    {
        var fix = new WaitForFixedUpdate();
        float curTime = 0;
        // With _activeTime 1 and a fixedDeltaTime of 0.02, this loop runs about 50 physics steps,
        // writing 0.02, 0.04 and so on up to 1.
        while (curTime <= _activeTime)
        {
            curTime += Time.fixedDeltaTime;
            UpdateShaderEventValues(curTime / _activeTime);
            yield return fix;
        }
    }

    public void FinishDrogasShader()
    {
        // Stopping first means a second call restarts the fade-out from full, rather than running
        // two fade-outs at once.
        StopCoroutine(nameof(FinishDrogasShaderRoutine));
        StartCoroutine(nameof(FinishDrogasShaderRoutine));
    }

    private IEnumerator FinishDrogasShaderRoutine()
    {
        var fix = new WaitForFixedUpdate();
        float curTime = _desactiveTime;
        // The loop runs one step past zero. The last negative ratio is clamped to 0 before the
        // shader is removed.
        while (curTime >= 0)
        {
            curTime -= Time.fixedDeltaTime;
            UpdateShaderEventValues(curTime / _desactiveTime);
            yield return fix;
        }
        _shaderEvent.RemoveShader();
        UpdateShaderEventValues(1);
    }

    public void OnDisable()
    {
        UpdateShaderEventValues(1);
    }
}
