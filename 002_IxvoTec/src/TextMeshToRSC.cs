/*
 * Base for components that write a reactive asset's value into a TextMesh. Setup looks for a
 * TextMesh on the same object if none is assigned and stores the typed asset. It then subscribes
 * so that each change rewrites the text while _autoUpdate is on. UpdateText refreshes the text on
 * demand.
 */
using UnityEngine;

public abstract class TextMeshToRSC<W, T, J> : RSComponentReader<W, T, J> where W : TypeReactiveScriptable where T : UniRx.ReactiveProperty<J>
{
    [SerializeField] protected TextMesh _textMeshField;
    [SerializeField] protected bool _autoUpdate = true;

    protected TypeReactiveScriptable<T, J> _reactiveData;

    protected override void SetupAfterStart(TypeReactiveScriptable<T, J> rScriptable)
    {
        if (_textMeshField == null)
        {
            _textMeshField = GetComponent<TextMesh>();
        }

        // Without a TextMesh or a matching asset, nothing subscribes and _reactiveData stays
        // unset.
        if (_textMeshField == null || rScriptable == null)
        {
            return;
        }

        _reactiveData = rScriptable;
        SetupText(_textMeshField, rScriptable);
    }

    private void SetupText(TextMesh textMeshField, TypeReactiveScriptable<T, J> reactiveScriptable)
    {
        Subscribe(j =>
        {
            if (_autoUpdate)
            {
                // The pushed value is ignored; UpdateTextLogic reads the current value from
                // _reactiveData instead.
                UpdateTextLogic();
            }
        });
    }

    public void UpdateText() => UpdateTextLogic();

    protected virtual void UpdateTextLogic()
    {
        if (_textMeshField == null)
        {
            return;
        }

        _textMeshField.text = _reactiveData.Value.ToString();
    }
}
