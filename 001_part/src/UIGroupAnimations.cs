/*
 * Per-group animation settings: Type selects Animator states by name, a Script coroutine, or
 * neither.
 */
using System;
using UnityEngine;

[Serializable]
public class UIGroupAnimations
{
    public AnimationType Type;
    public UIGroupAnimationScript Script;
    public string ShowAnimationStateName;
    public string CloseAnimationStateName;
    public AnimatorManager AnimatorManager;

    public enum AnimationType
    {
        Animator,
        Script,
        None
    }
}
