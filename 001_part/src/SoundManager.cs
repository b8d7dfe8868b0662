/// <summary>
/// Game-context service created at start by GameContextBuilder and kept across scenes.
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
}
