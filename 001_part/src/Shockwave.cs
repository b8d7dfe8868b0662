/*
 * Drives a shockwave shader on the first material. SetStaticParameters resets progress and fixes
 * aspect and center. Each UpdateParameters call then advances progress by Speed and feeds the
 * curves, until progress passes 1 and RemoveShader is called.
 */
using UnityEngine;
[CreateAssetMenu(fileName = "ShaderEvent", menuName = "ShaderEvent/Shockwave")]
public class Shockwave : ShaderEvent
{
    [Range(0,0.05f)] public float Speed = 0.01f;
    [SerializeField]public CurvedFloatValue Progress = new CurvedFloatValue(0f, 1f);
    [SerializeField]public CurvedFloatValue Effectiveness = new CurvedFloatValue(1f, 0f);
    [SerializeField]public CurvedFloatValue Roundness = new CurvedFloatValue(0.5f, 0.5f);
    [SerializeField]public CurvedFloatValue Reflectiviness = new CurvedFloatValue(0.5f, 0.5f);
    [SerializeField]public CurvedFloatValue DonutSize = new CurvedFloatValue(0.1f, 0.1f);

    private float _internalProgress;
    private bool _materialsAdded;

    public override void SetStaticParameters()
    {
        // The cast makes the division floating point, so a 1920 by 1080 screen gives 0.5625. The
        // two-argument Vector4 leaves z and w at 0.
        ShaderMaterials[0].SetVector("_AspectRatioFix",new Vector4((float) Screen.height / Screen.width, 1));
        ShaderMaterials[0].SetVector("_Center",new Vector4(0.5f, 0.5f));
        
        _internalProgress = 0;
        
        base.SetStaticParameters();
    }

    public override void UpdateParameters()
    {
        _internalProgress += Speed;
        Debug.Log(_internalProgress);
        ShaderMaterials[0].SetFloat("_Progress",Progress.Evaluate(_internalProgress));
        ShaderMaterials[0].SetFloat("_Param1",Roundness.Evaluate(_internalProgress));
        ShaderMaterials[0].SetFloat("_Reflectiviness",Reflectiviness.Evaluate(_internalProgress));
        ShaderMaterials[0].SetFloat("_DonutSize",DonutSize.Evaluate(_internalProgress));
        ShaderMaterials[0].SetFloat("_Effectiveness",Effectiveness.Evaluate(_internalProgress));

        // With Speed 0.01, removal comes after about 101 calls, and float summing can shift that
        // by one. base.UpdateParameters still runs on that last call.
        if (_internalProgress > 1) RemoveShader();

        base.UpdateParameters();
    }

    public void SetPosition(Vector2 screenPosition)
    {
        ShaderMaterials[0].SetVector("_Center",new Vector4(screenPosition.x, screenPosition.y, .5f, .5f));
    }
}
