public class PowerUpMegaBomb : PowerUp
{
    public override void DoEffect()
    {
        // A zero duration makes the next fixed update finish the power-up.
        _duration = 0;
    }

    public override void RemoveEffect()
    {
    }

    public override void ReplaceSettingWith(PowerUp powerup)
    {
        //No need for this powerup
    }
}
