/*
 * Shows a string reactive asset's value in a TextMesh, with no further behavior.
 */
using UnityEngine;

public class TextMeshStringRSC : TextMeshToRSC<StringReactiveScriptable, UniRx.StringReactiveProperty, string>
{
}
