/*
 * Splash screen: any key opens a sign-up pop-up, and Return moves focus from the name field to the
 * email field to the confirm button. Confirm stores the name and email in the static CurrentPlayer
 * and then loads _stage through LevelMediator. Cancel loads the stage without storing anything.
 * CurrentPlayer is replaced with a fresh TelriDexSave in Start, so only values entered on this
 * screen reach the game.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SplashTelriDexController : MonoBehaviour
{
    [SerializeField]
    private EventSystem _eventSystem;

    [SerializeField]
    private GameObject _popUp;
    [SerializeField]
    private InputField _nameField;
    [SerializeField]
    private InputField _emailField;
    [SerializeField]
    private GameLevelInformation _stage;
    [SerializeField]
    private Button _confirmButton;
    [SerializeField]
    private static string _savePath = "/";

    public static TelriDexSave CurrentPlayer = new TelriDexSave();

    void Start()
    {
        Initialize();
    }

    private void Initialize()
    {
        CurrentPlayer = new TelriDexSave();
    }

    void Update()
    {
        // Returning right after opening keeps the key press that opened the pop-up from also being
        // handled as Return in the same frame.
        if (!_popUp.activeInHierarchy && Input.anyKey)
        {
            Open();
            return;
        }
        if (Input.GetKeyDown(KeyCode.Return))
        {
            // Focus only moves on when the focused field is not empty. An empty field keeps the
            // focus where it is.
            if (_eventSystem.currentSelectedGameObject == _nameField.gameObject)
            {
                if (!string.IsNullOrEmpty(_nameField.text))
                {
                    _emailField.Select();
                }
            }
            else if (_eventSystem.currentSelectedGameObject == _emailField.gameObject)
            {
                if (!string.IsNullOrEmpty(_emailField.text))
                {
                    _confirmButton.Select();
                }
            }
        }
    }

    void Open()
    {
        _popUp.SetActive(true);
    }

    public void Confirm()
    {
        // The email check only needs an "@" somewhere in the text. Any failed check leaves the
        // pop-up open with nothing stored.
        if (string.IsNullOrEmpty(_nameField.text) || 
            string.IsNullOrEmpty(_emailField.text) || 
            !(_emailField.text.Contains("@")))
            return;

        CreateTelriDexSave(_nameField.text, _emailField.text);
        GoToGame();
    }

    private void CreateTelriDexSave(string name, string email)
    {
        CurrentPlayer.Name = name;
        CurrentPlayer.Email = email;
    }

    public void Cancel()
    {
        GoToGame();
    }

    private void GoToGame()
    {
        LevelMediator.CreateLevel(_stage);
    }
}

/// <summary>
/// Plain data carried in SplashTelriDexController.CurrentPlayer. Only Name and Email are set on
/// this screen.
/// </summary>
public class TelriDexSave
{
    public string Name;
    public string Email;
    public int Score;

}
