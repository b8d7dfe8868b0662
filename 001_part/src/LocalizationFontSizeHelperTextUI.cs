/*
 * Applies the matched language's font size and UI material to a UI Text.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizationFontSizeHelperTextUI : LocalizationFontSizeHelperBase
{
    protected Text _text;

    /// <summary>
    /// The Text is cached before base.OnEnable, since the base applies sizing at once during
    /// enable.
    /// </summary>
    protected override void OnEnable()
    {
        if (_text == null)
            _text = GetComponent<Text>();

        base.OnEnable();
    }

    protected override void ProcessLocalizeChangeSize(LocalizationFontSizeLanguageSizeConfig localizationFontSizeLanguageSizeConfig)
    {
        _text.fontSize = localizationFontSizeLanguageSizeConfig.FontSize;
        _text.material = localizationFontSizeLanguageSizeConfig.FontMaterialToUI;
    }
}
