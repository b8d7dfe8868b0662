/*
 * Shows or hides the info text's GameObject. SetInfo forwards strings to a reactive string
 * scriptable instead of writing the text itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class HUDGameTimeProgress : MonoBehaviour
{
    [SerializeField] private StringReactiveScriptable _stringReactiveScriptable;
    [SerializeField] private Text _infoText;

    public void Show()
    {
        _infoText.gameObject.SetActive(true);
    }
    
    public void Hide()
    {
        _infoText.gameObject.SetActive(false);
    }

    public void SetInfo(string info)
    {
        _stringReactiveScriptable.SetValue(info);
    }
}
