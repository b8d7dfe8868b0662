/*
 * Int reactive asset whose value indexes a list of names; ActualEnum returns the name at the
 * current value.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "EnumRS", menuName = "CustomScriptables/ReactiveType/Enum")]
public class EnumReactiveScriptable : IntReactiveScriptable
{
    public List<string> Enums = new List<string>();
    public string ActualEnum => Enums[Value];
}
