/*
 * Base for components that swap font size and material per language on an I2 Localize target. On
 * enable it applies the current language at once and subscribes to I2's localize event so language
 * changes reapply it. Subclasses supply ProcessLocalizeChangeSize, and OnChangeSize fires at the
 * end of the frame after each successful apply.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(I2.Loc.Localize))]
public abstract class LocalizationFontSizeHelperBase : MonoBehaviour
{
    [SerializeField]
    protected LocalizationFontSizeHelperConfig _helperConfig;

    [SerializeField]
    protected VoidGameEvent OnChangeSize;

    protected I2.Loc.Localize _localize;

    /// <summary>
    /// One shared yield instruction, reused by every coroutine run.
    /// </summary>
    private WaitForEndOfFrame _endOfFrame = new WaitForEndOfFrame();

    protected abstract void ProcessLocalizeChangeSize(LocalizationFontSizeLanguageSizeConfig localizationFontSizeLanguageSizeConfig);

    protected virtual void OnEnable()
    {
        if (_localize == null)
            _localize = GetComponent<I2.Loc.Localize>();

        OnLocalizeEvent();

        I2.Loc.LocalizationManager.OnLocalizeEvent += OnLocalizeEvent;
    }

    protected virtual void OnDisable()
    {
        I2.Loc.LocalizationManager.OnLocalizeEvent -= OnLocalizeEvent;
    }

    protected virtual void OnLocalizeEvent()
    {
        if (_helperConfig == null)
            return;

        // Matches the entry whose font term equals the Localize component's secondary term, then
        // the language entry whose name equals I2's current language. A miss at any step leaves
        // the text unchanged and fires no event.
        var item = _helperConfig.Configs.Find(x => x.FontTerm.mTerm == _localize.mTermSecondary);
        
        if(item == null)
            return;

        var itemLanguage = item.Languages.Find(x => x.Language.Language == I2.Loc.LocalizationManager.CurrentLanguage);

        if(itemLanguage == null)
            return;

        ProcessLocalizeChangeSize(itemLanguage);

        // Started by name, so the string must match the coroutine method. Each successful localize
        // event starts a new run.
        StartCoroutine("WaitAndTriggerChangeSize");
    }

    protected virtual IEnumerator WaitAndTriggerChangeSize()
    {
        yield return _endOfFrame;

        OnChangeSize.Trigger();
    }
}
