// Stand-in for UnityEngine.WrapMode (Unity is not available here): how curves behave before the first and after the last key.
namespace UnityEngine
{
    public enum WrapMode
    {
        /// <summary>
        /// Use the curve's or clip's own setting (curves treat it as ClampForever).
        /// </summary>
        Default = 0,

        /// <summary>
        /// Same value as Clamp.
        /// </summary>
        Once = 1,

        /// <summary>
        /// Hold the first / last key's value.
        /// </summary>
        Clamp = 1,

        /// <summary>
        /// Repeat the key range.
        /// </summary>
        Loop = 2,

        /// <summary>
        /// Play the key range forwards, then backwards, and so on.
        /// </summary>
        PingPong = 4,

        /// <summary>
        /// Hold the first / last key's value.
        /// </summary>
        ClampForever = 8
    }
}
