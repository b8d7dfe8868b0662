using UnityEngine;

/// <summary>
/// Animator queries by parameter and state name.
/// </summary>
public static class AnimatorExtensions
{
    public static bool ContainsParam(this Animator animator, string paramName)
    {
        foreach (var parameter in animator.parameters)
        {
            if (parameter.name == paramName) return true;
        }

        return false;
    }

    /// <summary>
    /// True while the base layer's current state has this name.
    /// </summary>
    public static bool IsPlaying(this Animator animator, string stateName)
    {
        return animator.GetCurrentAnimatorStateInfo(0).IsName(stateName);
    }
}
