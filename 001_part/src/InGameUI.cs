/*
 * In-game UI behaviour that exposes OnHeroAdded, which receives a HeroController.
 */
using UnityEngine;

public class InGameUI : MonoBehaviour
{
    public void OnHeroAdded(HeroController hero)
    {
    }
}
