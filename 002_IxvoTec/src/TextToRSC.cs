/*
 * Base for components that write a reactive asset's value into UI Text as prefix, value and
 * suffix. Setup falls back to a Text on the same object and keeps the typed asset in
 * _reactiveData. It subscribes so each change calls UpdateTextLogic while _autoUpdate is set.
 * Subclasses override that method to animate or reformat the text.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public abstract class TextToRSC<W, T, J> : RSComponentReader<W, T, J> where W : TypeReactiveScriptable where T : UniRx.ReactiveProperty<J>
{
    [SerializeField] protected Text _textField;
    [SerializeField] protected string _prefix;
    [SerializeField] protected string _suffix;
    [SerializeField] protected bool _autoUpdate = true;


    /// <summary>
    /// The builder is reused for every refresh and shared with subclasses, which clear it before
    /// appending.
    /// </summary>
    protected StringBuilder _text = new StringBuilder();

    protected TypeReactiveScriptable<T, J> _reactiveData;

    protected override void SetupAfterStart(TypeReactiveScriptable<T, J> rScriptable)
    {
        if (_textField == null)
        {
            _textField = GetComponent<Text>();
        }

        // Without a Text or a matching asset, nothing subscribes and _reactiveData stays unset.
        if (_textField == null || rScriptable == null)
        {
            return;
        }

        _reactiveData = rScriptable;
        SetupText(_textField, rScriptable);
    }

    private void SetupText(Text textField, TypeReactiveScriptable<T, J> reactiveScriptable)
    {
        Subscribe(j =>
        {
            if (_autoUpdate)
            {
                // The pushed value is ignored; UpdateTextLogic reads the current value from
                // _reactiveData.
                UpdateTextLogic();
            }
        });
    }

    public void UpdateText() => UpdateTextLogic();

    protected virtual void UpdateTextLogic()
    {
        if (_textField == null)
        {
            return;
        }
            
        _text.Clear();
        _text.Append(_prefix);
        _text.Append(_reactiveData.Value.ToString());
        _text.Append(_suffix);
        _textField.text = _text.ToString();
    }
}
