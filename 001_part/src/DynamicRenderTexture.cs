using UniRx;
using UnityEngine;

/// <summary>
/// A render texture shared by cameras and blitters. It is rebuilt on Resize and published through
/// a reactive property, so every user moves to the new texture. DynamicScreenSize textures follow
/// the screen size.
/// </summary>
[CreateAssetMenu(fileName = "DynamicRenderTexture", menuName = "CustomScriptables/Rendering/DynamicRenderTexture")]
public class DynamicRenderTexture : CustomScriptableObject
{
    [SerializeField] private int _width = 1920;
    [SerializeField] private int _height = 1080;
    [SerializeField] private int _depth = 24;
    [SerializeField] private bool _dynamicScreenSize = true;

    private ReactiveProperty<RenderTexture> _reactiveRT;

    public bool DynamicScreenSize => _dynamicScreenSize;

    /// <summary>
    /// The texture is created on first use, at the screen size when DynamicScreenSize is set.
    /// </summary>
    public IReadOnlyReactiveProperty<RenderTexture> GetReactiveRT()
    {
        if (_reactiveRT == null)
        {
            _reactiveRT = new ReactiveProperty<RenderTexture>(_dynamicScreenSize
                ? CreateTexture(Screen.width, Screen.height)
                : CreateTexture(_width, _height));
        }

        return _reactiveRT;
    }

    public void Resize(int width, int height)
    {
        GetReactiveRT().Value.Release();
        _reactiveRT.Value = CreateTexture(width, height);
    }

    private RenderTexture CreateTexture(int width, int height)
    {
        var texture = new RenderTexture(width, height, _depth);
        texture.name = name;
        texture.Create();
        return texture;
    }
}
