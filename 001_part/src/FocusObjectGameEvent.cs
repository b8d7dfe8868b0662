/*
 * A boss action that zooms the main camera onto the damage collision point and freezes time. It
 * waits focusTime in real seconds, then restores the camera and the time scale.
 */
using System.Collections;
using UnityEngine;

public class FocusObjectGameEvent : BossAction
{
    public float focusTime = 0.5f;

    public float OrtographicProjection = 0.5f;

    private float _lastScreenValue;

    public DamageInfo Info;

    public void SetDamage(DamageInfo value)
    {
        Info = value;
    }

    void Run()
    {
        Vector3 position = new Vector3(0, 0, 0);

        // Without a collision the focus stays at the origin; otherwise the first contact point is
        // used.
        if (Info.Collision != null)
            position = Info.Collision.contacts[0].point;

        // With OrtographicProjection 0.5, y is clamped to [-0.9, 0.9] and x to [-1.9, 1.9]; a
        // contact at (3, -2) becomes (1.9, -0.9).
        position.y = System.Math.Max(System.Math.Min(position.y, 1.4f - OrtographicProjection), -1.4f + OrtographicProjection);
        position.x = System.Math.Max(System.Math.Min(position.x, 2.4f - OrtographicProjection), -2.4f + OrtographicProjection);
        position.z = 0;

        Camera.main.transform.localPosition = position;

        _lastScreenValue = Camera.main.orthographicSize;
        Camera.main.orthographicSize = OrtographicProjection;

        Time.timeScale = 0;
    }

    public void ResetPosition()
    {
        Camera.main.transform.localPosition = new Vector3(0, 0, 0);
        Camera.main.orthographicSize = _lastScreenValue;
        Time.timeScale = 1;
    }

    protected override IEnumerator ExecuteAction(BossEnemy boss)
    {
        Run();

        // A real-time wait is needed because Run set timeScale to 0, which would stall
        // WaitForSeconds.
        yield return new WaitForSecondsRealtime(focusTime);

        ResetPosition();

        FinishAction();
    }

    protected override bool SkipAction(BossEnemy boss)
    {
        // A focus cut short must not leave time stopped and the camera zoomed in.
        if (IsStarted)
            ResetPosition();
        FinishAction();
        return true;
    }
}
