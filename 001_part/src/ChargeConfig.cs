using System;
using System.Collections.Generic;

/// <summary>
/// The levels a charged swing goes through, in order; the first one is reached at once.
/// </summary>
[Serializable]
public class ChargeConfig
{
    [Serializable]
    public class ChargeLevel
    {
        /// <summary>
        /// Seconds of charging needed to reach this level.
        /// </summary>
        public float Time;
        /// <summary>
        /// Racket force of the swing released at this level.
        /// </summary>
        public int Modifier = 1;
        /// <summary>
        /// Hero's move speed, on both axes, while charging at this level.
        /// </summary>
        public float SpeedModifier = 1f;
    }

    public List<ChargeLevel> Levels = new List<ChargeLevel>();
}
