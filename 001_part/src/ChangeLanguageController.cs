/*
 * Fills a language slider with the codes of the languages marked supported. `ChangeLanguage` then
 * applies the code at the slider's position and raises `OnChangeLanguage` with it. `OnEnable` must
 * run first, because the slider value is used as an index into the list it builds.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using I2.Loc;

public class ChangeLanguageController : MonoBehaviour
{
    [SerializeField]
    private List<LocalizationFontSizeHelperLanguage> _supportedLanguages;
    [SerializeField]
    private Slider _languageSlider;

    [SerializeField]
    private SliderToButtonHelper _languageSliderToButton;

    public StringGameEvent OnChangeLanguage;

    private List<string> _languages = new List<string>();

    private void OnEnable()
    {
        _languages = LocalizationManager.GetAllLanguages(true);
        // Walks backwards so `RemoveAt` does not shift entries not yet visited. Kept names are
        // replaced by their codes.
        for(var i = _languages.Count - 1; i >= 0; i--)
        {
            if (_supportedLanguages.Exists(x => x.Supported && x.Language == _languages[i]))
            {
                _languages[i] = LocalizationManager.GetLanguageCode(_languages[i]);
            }
            else
            {
                _languages.RemoveAt(i);
            }
        }
        // The slider runs from 0 to the last index, so 3 supported languages give a maximum of 2.
        _languageSlider.maxValue = _languages.Count - 1;
        _languageSlider.value = _languages.FindIndex(x => x == LocalizationManager.CurrentLanguageCode);
        // Records the starting position with the slider helper so it can track the previous value.
        _languageSliderToButton.UpdatePreviousValue((int)_languageSlider.value);
    }

    public void ChangeLanguage()
    {
        LocalizationManager.CurrentLanguageCode = _languages[(int)_languageSlider.value];
        OnChangeLanguage.Setup(LocalizationManager.CurrentLanguageCode);
        OnChangeLanguage.Trigger();
    }
}
