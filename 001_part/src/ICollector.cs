/// <summary>
/// Something that picks up collectables.
/// </summary>
public interface ICollector
{
}
