/*
 * A seed ball that, in Start, clones itself additionalShots times and fans the clones out
 * alternately to either side of its own direction. The clones are marked as non-seed, so they do
 * not split again.
 */
using IxvoTec;
using UnityEngine;
public class BulletSplit : BulletBall
{
    public float spreadAngle;
    public int additionalShots;
    public bool isSeedBall = true;

    protected override void Start()
    {
        base.Start();

        if(!isSeedBall)
        {
            return;
        }

        for(int i = 0; i < additionalShots; i++)
        {
            var otherBall = CreateBulletFromBullet(this);
            otherBall.isSeedBall = false;
            int direction = (i % 2 == 0 ? 1 : -1);

            // Example: with spreadAngle 10 and four shots, the offsets are +10, -10, +20, -20.
            // Integer division pairs the shots at each step of the angle.
            otherBall.SetVelocity(_body.velocity.normalized.Rotate(spreadAngle * (1 + (i / 2)) * direction));
        }
    }

    protected override void Awake()
    {
        base.Awake();
        _strikeBehaviour.DisableBehaviour(0.5f);
    }
}
