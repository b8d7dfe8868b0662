using System.Collections;
using System.Linq;
using UnityEngine;

public class PowerUpMultiBall : PowerUp
{
    public override void DoEffect()
    {
        // Finishes on the next fixed update; the coroutine makes the balls before its first yield.
        _duration = 0;
        StartCoroutine(nameof(CreateBalls));
    }

    public override void RemoveEffect()
    {
    }

    public override void ReplaceSettingWith(PowerUp powerup)
    {
        //No need for this powerup
    }

    public IEnumerator CreateBalls()
    {
        // Only balls struck by a hero are copied; the list is taken once so new balls are not
        // copied again.
        var balls = BulletManager.GetBalls().Where(x => x.StrikeBehaviour.IsFromHero()).ToList();

        for (int i = 0; i < balls.Count; i++)
        {
            BulletBall originalBall = balls[i];
            
            if (!originalBall.isActiveAndEnabled) continue;
            
            Vector2 speed = originalBall.GetSpeed();
            BulletBall newBall = originalBall.CreateBulletFromBullet(originalBall);
            // Toggling the object resets its initial states.
            newBall.gameObject.SetActive(false); //restart initial states..
            newBall.gameObject.SetActive(true);
            // Copies survive damage.
            newBall.DestroyOnDamage = false;
            
            //Does a simple strategy for the new balls to go in opposite directions
            newBall.Shot(new Vector2(Mathf.Abs(speed.x), -speed.y), float.MinValue);
        }          
        // Waits a frame before destroying the power-up.
        yield return null;
        Destroy(gameObject);
    }
}
