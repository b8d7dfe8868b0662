/*
 * Steps every ParallaxTexture in its list on each physics tick, moving and oscillating each one by
 * the fixed time step.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParallaxTextureManager : MonoBehaviour
{
    [SerializeField]
    protected List<ParallaxTexture> _textures = new List<ParallaxTexture>();

    protected void Awake()
    {
        // Children found at Awake are appended to any entries already assigned in the inspector.
        _textures.AddRange(GetComponentsInChildren<ParallaxTexture>());
    }

    protected void FixedUpdate()
    {
        for (int i = 0; i < _textures.Count; i++)
        {
            ParallaxTexture txtr = _textures[i];
            txtr.Move(Time.fixedDeltaTime);
            txtr.Oscilate(Time.fixedDeltaTime);
        }
    }
}
