using System;

/// <summary>
/// A boss move: a viewport target reached over Duration. Running moves are keyed by this instance,
/// so stop and skip take the same config that started the move.
/// </summary>
[Serializable]
public class BossMoveConfig : MoveToScreenPoint.MoveConfig
{
}
