using System;

/// <summary>
/// Walks the flags set in a flags enum value.
/// </summary>
public static class EnumExtensions
{
    /// <summary>
    /// Runs the action once for each single flag set in the value, in declaration order; zero
    /// values are skipped.
    /// </summary>
    public static void ForeachFlag<T>(this T flags, Action<T> action) where T : Enum
    {
        foreach (T flag in Enum.GetValues(typeof(T)))
        {
            if (Convert.ToInt64(flag) != 0 && flags.HasFlag(flag))
                action(flag);
        }
    }
}
