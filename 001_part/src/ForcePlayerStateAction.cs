/*
 * A global event asset that, when triggered, sets every found HeroController to one configured
 * state.
 */
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "ForcePlayerStateAction", menuName = "GlobalEvent/Hero/ForcePlayerState")]
public class ForcePlayerStateAction : GlobalEvent
{
    [SerializeField] private HeroController.HeroState _targetState;
    
    protected override void OnTriggerLogic(object caller)
    {
        foreach (var hero in FindObjectsOfType<HeroController>().ToList())
        {
            hero.SetState(_targetState);
        }

        // Base logic runs only after all heroes have changed state.
        base.OnTriggerLogic(caller);
    }
}
