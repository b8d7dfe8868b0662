/*
 * Config assets for the localization font helpers: per font term, a list of language entries, each
 * holding a font size and separate materials for UI text and text meshes. Language assets carry
 * the language name that the helpers compare to I2's current language.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "LocalizationFontSizeHelperConfig", menuName = "CustomScriptables/I2Loc/LocalizationFontSizeHelperConfig")]
public class LocalizationFontSizeHelperConfig : CustomScriptableObject
{
    public List<LocalizationFontSizeTermConfig> Configs;
}

[System.Serializable]
public class LocalizationFontSizeTermConfig
{
    public I2.Loc.LocalizedString FontTerm;
    public List<LocalizationFontSizeLanguageSizeConfig> Languages;
}

[System.Serializable]
public class LocalizationFontSizeLanguageSizeConfig
{
    public LocalizationFontSizeHelperLanguage Language;
    public Material FontMaterialToUI;
    public Material FontMaterialToMesh;
    public int FontSize;
}

[CreateAssetMenu(fileName = "LocalizationFontSizeHelperLanguage", menuName = "CustomScriptables/I2Loc/LocalizationFontSizeHelperLanguage")]
public class LocalizationFontSizeHelperLanguage : CustomScriptableObject
{
    /// <summary>
    /// Compared for equality with I2.Loc.LocalizationManager.CurrentLanguage.
    /// </summary>
    public string Language;
    public bool Supported;
}
