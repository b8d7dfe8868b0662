/*
 * Runs player 1's choice between two heroes, called RB and RG. RBSelected tracks which button is
 * highlighted, and each switch of highlight drives the background and big animators. Confirming
 * writes the chosen hero into the current story save, gives player 2 the other hero, and fires
 * OnSelectCharacterFinish after a delay. Awake must register OnSelect on both buttons'
 * ButtonSelectionController. The _changing flag latches on confirm or cancel and is only cleared
 * in Awake, so after that no further selection, confirm or cancel is acted on.
 */
using System.Collections;
using Rewired;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CharacterSelector : MonoBehaviour, ISelectHandler, IEventSystemHandler
{
	[SerializeField]
	private ReactiveSavedGame _currentSave;

	public bool RBSelected = true;

	[SerializeField]
	private Animator BackgroundSelectionAnimator;

	public Animator RBSelectionAnimator;

	public Animator RGSelectionAnimator;

	[SerializeField]
	private Animator RBBigSelectionAnimator;

	[SerializeField]
	private Animator RGBigSelectionAnimator;

	public VoidGameEvent OnSelectCharacterFinish = new VoidGameEvent();

	public VoidGameEvent OnSelectCharacter = new VoidGameEvent();

	public VoidGameEvent OnSelectChange = new VoidGameEvent();

	public VoidGameEvent OnCancelButton = new VoidGameEvent();

	public VoidGameEvent OnSelectRB = new VoidGameEvent();

	public VoidGameEvent OnSelectRG = new VoidGameEvent();

	public Button RBButton;

	public Button RGButton;

	private bool _changing;

	private CompositeDisposable _disposable = new CompositeDisposable();

	public BoolReactiveScriptable Player1IsRB;

	private Rewired.Player _playerInput => ReInput.players.GetPlayer(0);

	public void Awake()
	{
		RBButton.gameObject.GetComponent<ButtonSelectionController>().OnSelectEvent.Register(OnSelect);
		RGButton.gameObject.GetComponent<ButtonSelectionController>().OnSelectEvent.Register(OnSelect);
		_changing = false;
	}

	private void Start()
	{
		// A save that is initialized but has no current story save gets a default one, so
		// OnSelectHero has somewhere to write.
		if (_currentSave.Initialized && !_currentSave.Value.TryGetCurrentStorySave(out var storySave))
		{
			storySave = _currentSave.CreateNewSave("DefaultSaveFromTestBuild", true);
			_currentSave.Value.SetCurrentSave(storySave);
		}
	}

	public void OnSelect(BaseEventData eventData)
	{
		// Toggles only when the newly selected button differs from the tracked one: RB while
		// RBSelected is false, or RG while it is true. Selecting the button already tracked does
		// nothing.
		if (!_changing && (eventData.selectedObject == RBButton.gameObject && !RBSelected || (eventData.selectedObject == RGButton.gameObject && RBSelected)))
		{
			ToggleSelectionChange();
		}
	}

	public void OnSelectHero(int HeroID)
	{
		if (!_changing)
		{
			OnSelectCharacter.Trigger();
			// Latched before the save is written and never reset here, so a second confirm or a
			// later cancel is ignored.
			_changing = true;
			if (_currentSave.Initialized && _currentSave.Value.TryGetCurrentStorySave(out var storySave))
			{
				storySave.Player1Infos.PlayerId = "P1";
				storySave.Player1Infos.CurrentCharacter = HeroID;
				// The two heroes are exclusive. HeroID 0 gives player 2 hero 1, and any other ID
				// gives player 2 hero 0.
				if (HeroID == 0)
				{
					storySave.Player2Infos.CurrentCharacter = 1;
				}
				else
				{
					storySave.Player2Infos.CurrentCharacter = 0;
				}
				// Forced notify, so listeners run even when the flag already holds this value.
				Player1IsRB.SetValueAndForceNotify(HeroID == 0);
			}
			// Only IDs 0 and 1 play animations. Any ID still updates the save and starts the
			// finish timer.
			if (HeroID == 0)
			{
				OnSelectRB.Trigger();
				RBSelectionAnimator.SetTrigger("OnSelect");
				RBBigSelectionAnimator.SetTrigger("ConfirmSelection");
			}
			else if (HeroID == 1)
			{
				OnSelectRG.Trigger();
				RGSelectionAnimator.SetTrigger("OnSelect");
				RGBigSelectionAnimator.SetTrigger("ConfirmSelection");
			}
			// WaitForSeconds uses scaled time, so the 1.5 second delay stretches or pauses with
			// Time.timeScale.
			base.StartCoroutine(WaitAndTriggerSelectCharacter(1.5f));
		}
	}

	private IEnumerator WaitAndTriggerSelectCharacter(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		OnSelectCharacterFinish.Trigger();
	}

	public void ToggleSelectionChange()
	{
		RBSelected = !RBSelected;
		BackgroundSelectionAnimator.SetTrigger("ChangeBG");
		// Both big animators get the same trigger, so they swap highlight together.
		RBBigSelectionAnimator.SetTrigger("ToggleSelection");
		RGBigSelectionAnimator.SetTrigger("ToggleSelection");
		OnSelectChange.Trigger();
	}

	private void Update()
	{
		// Cancel is read from Rewired player 0 every frame, and only before any confirm or earlier
		// cancel.
		if (!_changing && _playerInput.GetButtonDown("Cancel"))
		{
			_changing = true;
			OnCancelButton.Trigger();
		}
	}
}
