/*
 * Applies the matched language's font size and mesh material to a TextMesh and its MeshRenderer.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class LocalizationFontSizeHelperTextMesh : LocalizationFontSizeHelperBase
{
    protected TextMesh _textMesh;
    protected MeshRenderer _meshRenderer;

    /// <summary>
    /// Both components are cached before base.OnEnable, because the base applies the current
    /// language immediately and that calls ProcessLocalizeChangeSize.
    /// </summary>
    protected override void OnEnable()
    {
        if (_textMesh == null)
            _textMesh = GetComponent<TextMesh>();
            
        if (_meshRenderer == null)
            _meshRenderer = GetComponent<MeshRenderer>();

        base.OnEnable();
    }

    protected override void ProcessLocalizeChangeSize(LocalizationFontSizeLanguageSizeConfig localizationFontSizeLanguageSizeConfig)
    {
        _textMesh.fontSize = localizationFontSizeLanguageSizeConfig.FontSize;
        _meshRenderer.material = localizationFontSizeLanguageSizeConfig.FontMaterialToMesh;
    }
}
