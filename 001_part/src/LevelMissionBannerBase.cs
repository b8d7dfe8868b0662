/*
 * Banner that shows one mission. Setup stores the definition, loads the background, localized name
 * and icon from it, and can activate the object. AvaliateSuccess raises success or fail from the
 * mission's current conditions.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class LevelMissionBannerBase : MonoBehaviour
{
    [ReadOnly] [SerializeField] protected MissionDefinition _definition;
    [SerializeField] protected Image _backgroundRender;
    [SerializeField] protected Sprite _defaultBackgroundSprite;

    [SerializeField] protected Image _iconRender;

    [SerializeField] protected Localize _nameLocalize;
    [SerializeField] protected bool _autoActiveAfterSetup = true;

    protected bool _finishedSetup;

    public VoidGameEvent onSucess;
    public VoidGameEvent onFail;
    public virtual void Setup(MissionDefinition mission, bool invertBgRender)
    {
        _definition = mission;

        // The horizontal mirror happens only on the first Setup, because _finishedSetup is set
        // below and stays true.
        if (!_finishedSetup &invertBgRender)
        {

            _backgroundRender.rectTransform.localScale = _backgroundRender.rectTransform.localScale.WithX(_backgroundRender.rectTransform.localScale.x * -1);
        }
        // The definition is stored first because these loaders read it; subclasses override the
        // three steps.
        LoadBackgroundImage();
        LoadMissionText();
        LoadMissionIcon();
      
        _finishedSetup = true;
        if (_autoActiveAfterSetup)
        {
            gameObject.SetActive(true);
        }
    }

    public void AvaliateSuccess()
    {
        // Exactly one of the two events fires per call.
        if (_definition.Completed())
        {
            onSucess.Trigger();
            return;
        }
        onFail.Trigger();
    }

    protected virtual void LoadBackgroundImage()
    {
        _backgroundRender.sprite = _defaultBackgroundSprite;
    }

    protected virtual void LoadMissionText()
    {
        _nameLocalize.SetTerm(_definition.DisplayName.mTerm);
    }

    protected virtual void LoadMissionIcon()
    {
        _iconRender.sprite = _definition.IconSprite;
    }
}
