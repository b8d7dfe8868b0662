/*
 * Binder that passes the whole raw string, unparsed, to one reactive asset, and does nothing when
 * none is assigned.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "RootReactiveDataBinder", menuName = "CustomScriptables/ReactiveType/DataBinder/RootReactiveDataBinder")]
public class RootReactiveDataBinder : BaseReactiveDataBinder
{
    public TypeReactiveScriptable Variable;
        
    public override void Build(string rawData)
    {
        Variable?.PopulateData(rawData);
    }
}
