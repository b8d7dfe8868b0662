/*
 * Global event that makes chosen players' buddies ready to attack at once. It takes
 * PlayerManager's living heroes, or every HeroController in the scene when no PlayerManager
 * exists. For each hero whose Player is "P1" or "P2" and whose flag is set, it forwards to the
 * owner's ForceBuddyReadyToAtk.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ForceBuddyReadyToAtkAction", menuName = "GlobalEvent/Buddies/ForceBuddyReadyToAtk")]
public class ForceBuddyReadyToAtkAction : GlobalEvent
{
    [SerializeField]
    private bool _forcePlayer1Buddy = true;
    [SerializeField]
    private bool _forcePlayer2Buddy = true;

    public void SetForcePlayer1Buddy(bool value)
    {
        _forcePlayer1Buddy = value;
    }

    public void SetForcePlayer2Buddy(bool value)
    {
        _forcePlayer2Buddy = value;
    }

    protected override void OnTriggerLogic(object caller)
    {
        PlayerManager playerManager = FindObjectOfType<PlayerManager>();

        if (playerManager != null)
        {
            var heroList = playerManager.GetAllLivesHeroController();
            foreach (var hero in heroList)
            {
                // The Player string must equal "P1" or "P2" exactly; any other value is never
                // forced.
                if ((_forcePlayer1Buddy && hero.Player.Equals("P1")) || (_forcePlayer2Buddy && hero.Player.Equals("P2")))
                {
                    ForceHeroBuddyReadyToAtk(hero.BuddyController);
                }
            }
        }
        else
        {
            // Without a PlayerManager, every HeroController found is checked, whether alive or
            // not.
            var heroList = FindObjectsOfType<HeroController>();
            foreach (var hero in heroList)
            {
                if ((_forcePlayer1Buddy && hero.Player.Equals("P1")) || (_forcePlayer2Buddy && hero.Player.Equals("P2")))
                {
                    ForceHeroBuddyReadyToAtk(hero.BuddyController);
                }
            }
        }

        base.OnTriggerLogic(caller);
    }

    private void ForceHeroBuddyReadyToAtk(BuddyOwner buddyOwner)
    {
        // Heroes with no buddy are skipped.
        if (!buddyOwner.HasBuddy)
        {
            return;
        }

        buddyOwner.ForceBuddyReadyToAtk();
    }
}
