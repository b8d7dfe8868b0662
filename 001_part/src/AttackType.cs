/// <summary>
/// Who an attack comes from; None for hits without a player behind them.
/// </summary>
public enum AttackType
{
    None,
    Player
}
