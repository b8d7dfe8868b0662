using System;

/// <summary>
/// A companion that follows an owner, attacks on its own cooldown and can take a hit in the
/// owner's place.
/// </summary>
public interface IBuddy
{
    BuddyProfile Profile { get; }
    IBuddyGameEvent OnReadyForAttack { get; }
    IBuddyGameEvent OnStartLogic { get; }

    void SetupTarget(IBuddyOwner target);
    void StartFollow(IBuddyOwner target);
    bool CheckIsTheSameBuddy(IBuddy buddy);
    bool CheckCanUpgrade(IBuddy buddy);
    void TryUpgrade(IBuddy buddy, Action<IBuddy> callback);
    void RefreshAttackTimer();
    void ForceReadyToAtk();
    void TryAttack();
    void ProtectOwner(DamageInfo damageInfo);
    bool BuddyProtectTakePush();
    void Leave();
    void ForceDestroy();
}
