using Rewired;
using UnityEngine;

/// <summary>
/// Reads the hero's Rewired player (P1 or P2, after HeroController.Player) every frame and drives
/// the hero: move, attack (releasing the button releases a charge), dash, buddy attack and
/// power-up. It also counts horizontal direction flips while asked to, and watches the skip
/// button for cinematics.
/// </summary>
[RequireComponent(typeof(HeroController))]
public class UserInput : MonoBehaviour
{
    private HeroController _hero;
    private SkipInputController _skipInputController = new SkipInputController();

    private bool _moving;
    private bool _checkChangeXDirection;
    private int _changeXDirectionCount;
    private float _lastXDirection;

    public SkipInputController SkipInputController => _skipInputController;
    public bool CheckSkipButton => _skipInputController.CanDoSkip;
    public int ChangeXDirectionCount => _changeXDirectionCount;

    private Player Player => _hero.Player == "P2" ? GameInput.Instance.InputP2 : GameInput.Instance.InputP1;

    private void Awake()
    {
        _hero = GetComponent<HeroController>();
    }

    private void Update()
    {
        var player = Player;
        _skipInputController.CheckSkip(player);

        // A cinematic drives the hero itself; the player only has the skip button.
        if (_hero.State == HeroController.HeroState.Cinematic)
            return;

        // Without input only the first frame stops the hero, so scripted moves are not undone.
        var direction = new Vector2(player.GetAxis("MoveHorizontal"), player.GetAxis("MoveVertical"));
        if (direction != Vector2.zero || _moving)
            _hero.DoMove(direction);
        _moving = direction != Vector2.zero;
        if (_checkChangeXDirection)
            CheckChangeXDirection(direction.x);

        if (player.GetButtonDown("Attack"))
            _hero.PressAttack();
        if (player.GetButtonUp("Attack"))
            _hero.CancelCharge(true);

        if (player.GetButtonDown("Dash"))
            _hero.PressDash(direction);
        if (player.GetButtonUp("Dash"))
            _hero.RelaseDash();

        if (player.GetButtonDown("Buddy"))
            _hero.TryUseBuddyAttack();

        if (player.GetButtonDown("PowerUp"))
            _hero.PupManager.TryUsePup();
    }

    /// <summary>
    /// A flip is a horizontal input whose sign differs from the last non-zero one.
    /// </summary>
    private void CheckChangeXDirection(float xDirection)
    {
        if (xDirection == 0f) return;

        float sign = Mathf.Sign(xDirection);
        if (_lastXDirection != 0f && sign != _lastXDirection)
            _changeXDirectionCount++;

        _lastXDirection = sign;
    }

    public void SetCheckChangeXDirection(bool check)
    {
        _checkChangeXDirection = check;
        ResetCheckChangeXDirectionLogic();
    }

    public void SetChangeXDirectionCount(int count)
    {
        _changeXDirectionCount = count;
    }

    public void ResetCheckChangeXDirectionLogic()
    {
        _changeXDirectionCount = 0;
        _lastXDirection = 0f;
    }

    public void SetCheckSkipButton(bool check)
    {
        _skipInputController.SetCanDoSkip(check);
    }

    /// <summary>
    /// Lets go of everything held: the hero stops, and a dash or a charge in progress ends without
    /// a swing.
    /// </summary>
    public void ResetInputs()
    {
        _hero.DoMove(Vector2.zero);
        _hero.RelaseDash();
        _hero.CancelCharge(false);
        ResetCheckChangeXDirectionLogic();
    }
}
