/*
 * Shows the build version in a text for a set time after start, then hides it; it can be toggled
 * later. The localized template's "#VersionNumber#" placeholder is replaced by
 * BuildInformation.BuildInfo.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class VersionInfoCanvas : Singleton<VersionInfoCanvas>
{
    [SerializeField]
    private Text _versionTxt;
    [SerializeField]
    private I2.Loc.LocalizedString _versionText;

    [SerializeField]
    private float _hideTimer = 5f;

    private string _versionNumber;

    private IEnumerator Start()
    {
        UpdateVersionText();

        // Real time is used, so a zero timeScale does not delay the hiding.
        yield return new WaitForSecondsRealtime(_hideTimer);
        
        _versionTxt.gameObject.SetActive(false);
    }

    [InspectorButton]
    private void UpdateVersionText() 
    {
        _versionTxt.text = _versionText.ToString().Replace("#VersionNumber#", BuildInformation.BuildInfo);
    }

    public void ToogleVersionShow() 
    {
        _versionTxt.gameObject.SetActive(!_versionTxt.gameObject.activeSelf);
    }
}
