using UnityEngine;

/// <summary>
/// Skip input for scenes without heroes, such as the credits: one skip controller for each
/// character, read from the player who plays it.
/// </summary>
public class SkipCreditsUserInput : MonoBehaviour
{
    [SerializeField] private BoolReactiveScriptable _player1WithRb;

    private SkipInputController _rbSkipController = new SkipInputController();
    private SkipInputController _rgSkipController = new SkipInputController();

    public SkipInputController RbSkipController => _rbSkipController;
    public SkipInputController RgSkipController => _rgSkipController;

    private void Awake()
    {
        _rbSkipController.SetCanDoSkip(true);
        _rgSkipController.SetCanDoSkip(true);
    }

    private void Update()
    {
        var input = GameInput.Instance;
        _rbSkipController.CheckSkip(_player1WithRb.Value ? input.InputP1 : input.InputP2);
        _rgSkipController.CheckSkip(_player1WithRb.Value ? input.InputP2 : input.InputP1);
    }
}
