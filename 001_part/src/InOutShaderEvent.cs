/*
 * Fades a set of float properties on the event's first material in when it starts and out when it
 * is removed. SetStaticParameters records each listed property's current value and starts the
 * fade-in. Each UpdateParameters call advances the in or out progress by a fixed step, scales the
 * recorded values by the matching curve and writes them back. RemoveShader only starts the
 * fade-out. When the fade-out completes, the event clears _add and triggers itself.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ShaderEvent", menuName = "ShaderEvent/InOutShaderEvent")]
public class InOutShaderEvent : ShaderEvent
{
	[Range(0, 0.05f)]
	public float SpeedIn = 0.01f;

	[Range(0, 0.05f)]
	public float SpeedOut = 0.01f;

	[SerializeField] public CurvedFloatValue ProgressIN = new CurvedFloatValue(0, 1f);
	[SerializeField] public CurvedFloatValue ProgressOut = new CurvedFloatValue(0, 1f);

	[SerializeField] public List<string> ParametersToCurve = new List<string>();
	
	private float _internalProgressIN;
	private float _internalProgressOut;

	private bool _curvingIn;
	private bool _curvingOut;

	private Dictionary<string, float> _valuesToCurve;

	public override void SetStaticParameters()
	{
		// Values are read from the material now, so they must be the unscaled ones; a name listed
		// twice in ParametersToCurve makes Add throw.
		_valuesToCurve = new Dictionary<string, float>();

		foreach (string param in ParametersToCurve)
		{
			_valuesToCurve.Add(param, ShaderMaterials[0].GetFloat(param));
		}

		_internalProgressIN = 0;
		_internalProgressOut = 0;
		_curvingIn = true;
		_curvingOut = false;

		base.SetStaticParameters();
	}

	public override void UpdateParameters()
	{
		if (_curvingIn)
		{
			// Progress grows per call, not per second: SpeedIn 0.01 reaches the clamp after about
			// 100 updates, and then the fade-in stops.
			_internalProgressIN += SpeedIn;

			if (_internalProgressIN > 1f)
			{
				_internalProgressIN = 1f;
				_curvingIn = false;
			}

			float evalutedValue = ProgressIN.Evaluate(_internalProgressIN);

			foreach (KeyValuePair<string, float> parameterToCurve in _valuesToCurve)
			{
				// Example: a recorded 4 with a curve value of 0.5 writes 2.
				float newValue = parameterToCurve.Value * evalutedValue;
				ShaderMaterials[0].SetFloat(parameterToCurve.Key, newValue);
			}
		}

		if (_curvingOut)
		{
			_internalProgressOut += SpeedOut;

			if (_internalProgressOut > 1f)
			{
				_internalProgressOut = 1f;
				_curvingOut = false;
				// Raised before the write below, so the recorded values are restored after the
				// removal request.
				RemoveInOutShader();
			}

			// Once the fade out has ended, the authored values are put back for the next use.
			float evalutedValue = _curvingOut ? ProgressOut.Evaluate(_internalProgressOut) : 1f;

			foreach (KeyValuePair<string, float> parameterToCurve in _valuesToCurve)
			{
				float newValue = parameterToCurve.Value * evalutedValue;
				ShaderMaterials[0].SetFloat(parameterToCurve.Key, newValue);
			}
		}

		base.UpdateParameters();
	}

	public override void RemoveShader()
	{
		_curvingOut = true;
	}

	private void RemoveInOutShader()
	{
		_add = false;
		Trigger(this);
	}
}
