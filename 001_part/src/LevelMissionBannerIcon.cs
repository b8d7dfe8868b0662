/*
 * Drives a mission icon's animator through the "FirstTime" and "Hide" bools. ShowIcon and HideIcon
 * set the same bool to false and true.
 */
using UnityEngine;

public class LevelMissionBannerIcon : MonoBehaviour
{
    [SerializeField] protected SpriteRenderer _iconSpriteRenderer;
    [SerializeField] protected AnimatorManager _animatorManager;

    public void SetFistTime(bool value)
    {
        _animatorManager.SetBool("FirstTime", value);
    }

    public void HideIcon()
    {
        _animatorManager.SetBool("Hide", true);
    }

    public void ShowIcon()
    {
        _animatorManager.SetBool("Hide", false);
    }
}
