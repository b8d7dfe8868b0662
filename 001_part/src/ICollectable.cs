/// <summary>
/// A pickup. TryCollect gives it to the collector once; later calls return false.
/// </summary>
public interface ICollectable
{
    CollectableType CType { get; }

    bool TryCollect(ICollector collector);
}
