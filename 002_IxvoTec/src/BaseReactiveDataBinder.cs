/// <summary>
/// Abstract asset whose Build turns one raw data string into values; each subclass decides how the
/// string is split and where each part goes.
/// </summary>
public abstract class BaseReactiveDataBinder : CustomScriptableObject
{
    public abstract void Build(string rawData);
}
