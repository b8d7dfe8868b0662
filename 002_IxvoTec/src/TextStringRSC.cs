/*
 * Shows a string reactive asset's value in UI Text, placed between the prefix and suffix.
 */
using UniRx;
using UnityEngine.UI;

public class TextStringRSC : TextToRSC<StringReactiveScriptable, StringReactiveProperty, string>
{
}
