/*
 * Reveals a message in a UI Text one character at a time, and SkipTypeText jumps straight to the
 * full message. The coroutine is started and stopped by name, because StopCoroutine with a string
 * only stops coroutines that were started with a string. CanSkipType is true while typing runs,
 * and OnCompleteTypeText fires when typing ends in either way.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TextTyper : MonoBehaviour
{
    [SerializeField]
    private Text                _text;
    
    [SerializeField]
    private float               _revealCharactersDelay = 0.1f;
    
    private bool                _canSkipType;
    private string              _message;
    
    public VoidGameEvent        OnCompleteTypeText;
    
    public bool                 CanSkipType { get { return _canSkipType; } }
    
    [InspectorButton]
    public void SkipTypeText()
    {
        if(_text == null)
        {
            Debug.LogError("Don't has definition for _textMeshProText in TextMeshProTextTeletype!");
            return;
        }
        StopCoroutine("TypeTextRoutine");
        _text.text = _message;
        _message = "";
        OnCompleteTypeText.Trigger();
        _canSkipType = false;
    }
    
    [InspectorButton]
    public void TypeText()
    {
        if(_text == null)
        {
            Debug.LogError("Don't has definition for _textMeshProText in TextMeshProTextTeletype!");
            return;
        }
        
        // Retypes whatever the Text currently shows.
        TypeText(_text.text);
    }
    
    public void TypeText(string message)
    {
        if(_text == null)
        {
            Debug.LogError("Don't has definition for _textMeshProText in TextMeshProTextTeletype!");
            return;
        }

        _message = message;
        _text.text = "";

        // Stopping first restarts a run already in progress instead of running two at once.
        StopCoroutine("TypeTextRoutine");
        StartCoroutine("TypeTextRoutine");
    }

    private IEnumerator TypeTextRoutine()
    {
        _canSkipType = true;
        // The length of the shown text acts as the cursor. For the message Hi, the text goes from
        // empty to H to Hi with a delay after each character, so completion fires one delay after
        // the last character.
        while (_text.text.Length < _message.Length)
        {
            _text.text += _message[_text.text.Length];
            yield return new WaitForSeconds(_revealCharactersDelay);
        }

        OnCompleteTypeText.Trigger();
        _canSkipType = false;
    }
}
