/*
 * Shader event asset driving a two-material Gaussian blur. SetStaticParameters gives both
 * materials the current screen's texel size, and UpdateParameters pushes Progress to both on every
 * update.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ShaderEvent", menuName = "ShaderEvent/GaussianBlur")]
public class GaussianBlurEvent : ShaderEvent
{
	[Range(0, 5)]
	public float Progress = 2;

	public override void SetStaticParameters()
	{
		// One pixel in UV units, for example 1/1920 ≈ 0.00052; it is read only here, so a
		// resolution change needs another SetStaticParameters call.
		ShaderMaterials[0].SetFloat("_TexelSizeX", 1f / Screen.width);
		ShaderMaterials[1].SetFloat("_TexelSizeX", 1f / Screen.width);
		ShaderMaterials[0].SetFloat("_TexelSizeY", 1f / Screen.height);
		ShaderMaterials[1].SetFloat("_TexelSizeY", 1f / Screen.height);
		base.SetStaticParameters();
	}

	public override void UpdateParameters()
	{
		ShaderMaterials[0].SetFloat("_Progress", Progress);
		ShaderMaterials[1].SetFloat("_Progress", Progress);
		base.UpdateParameters();
	}
}
