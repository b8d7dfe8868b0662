/*
 * Gives the required DynamicLight this object's MeshRenderer material on Awake, then copies the
 * light's radius into that material's _Radius property on every render.
 */
using DynamicLight2D;
using UnityEngine;

[RequireComponent(typeof(DynamicLight))]
public class Custom2DLight : MonoBehaviour
{
    private DynamicLight _light;

    private void Awake()
    {
        _light = GetComponent<DynamicLight>();
        _light.LightMaterial = GetComponent<MeshRenderer>().material;
    }

    private void OnRenderObject()
    {
        _light.LightMaterial.SetFloat("_Radius", _light.LightRadius);
    }
}
