/// <summary>
/// States of an EnemySpotlight; their names are sent as its state-change event.
/// </summary>
public enum EnemySpotlightState
{
    Enter,
    Searching,
    Desactive,
    Alert,
    Exit
}
