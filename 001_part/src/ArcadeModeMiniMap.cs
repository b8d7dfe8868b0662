/*
 * Colors the arcade-mode mini map and shows the right character marker, both from the current
 * story save. Setup returns early when there is no saved game or no current story save, so neither
 * step runs and earlier visuals stay unchanged. Setup then runs SetupMiniWorld before
 * SetupCharacterPosition, and both read _currentSave. GameOver does not depend on the save and
 * plays its state on every mini world.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ArcadeModeMiniMap : MonoBehaviour
{
	[SerializeField] private RectTransform _charactersRectTransform;
	[SerializeField] private AnimatorManager _charactersAnimatorManager;
	[SerializeField] private GameObject _rbGameObject;
	[SerializeField] private GameObject _rgGameObject;

	[Serializable]
	class MiniWorldConfig
	{
		public int LevelNumberToEnable;
		public AnimatorManager MiniWorldAC;
	}

	[SerializeField] private List<MiniWorldConfig> _miniWorldConfigs;

	private StorySave _currentSave;

	[SerializeField] private ReactiveSavedGame _save;

	public void Setup()
	{
		if (_save == null || _save.Value == null)
		{
			return;
		}

		if (!_save.Value.TryGetCurrentStorySave(out _currentSave))
		{
			return;
		}
		
		SetupMiniWorld();
		SetupCharacterPosition();
	}

	private void SetupMiniWorld()
	{
		foreach (var miniWorldConfig in _miniWorldConfigs)
		{
			// A world is colored once the current level reaches its threshold. For example, with
			// CurrentLevel 3, configs set to 1, 2 and 3 play "Colored" and a config set to 4 does
			// not.
			if (miniWorldConfig.LevelNumberToEnable <= _currentSave.ArcadeModeInfo.SessionInfo.CurrentLevel)
			{
				miniWorldConfig.MiniWorldAC.Play("Colored");
			}
		}
	}

	private void SetupCharacterPosition()
	{
		// FindLast only checks that at least one world is unlocked; if none is, the character
		// animator is left untouched. The state name is one past the current level, so
		// CurrentLevel 2 plays "Level3".
		if (_miniWorldConfigs.FindLast(x => x.LevelNumberToEnable <= _currentSave.ArcadeModeInfo.SessionInfo.CurrentLevel) != null)
		{
			if (_currentSave.ArcadeModeInfo.SessionInfo.LastLevel)
			{
				_charactersAnimatorManager.Play("Completed");
			}
			else
			{
				_charactersAnimatorManager.Play("Level" + (_currentSave.ArcadeModeInfo.SessionInfo.CurrentLevel + 1));
			}
		}
		
		
		if (_currentSave.HaveTwoPlayer)
		{
			_rbGameObject.SetActive(true);
			_rgGameObject.SetActive(true);
		}
		else
		{
			// With one player, the index picks the marker: 0 shows the first object and 1 shows
			// the second. Any other index hides both.
			_rbGameObject.SetActive(_currentSave.Player1Infos.CurrentCharacter == 0);
			_rgGameObject.SetActive(_currentSave.Player1Infos.CurrentCharacter == 1);
		}
	}

	public void GameOver()
	{
		foreach (var miniWorldConfig in _miniWorldConfigs)
		{
			miniWorldConfig.MiniWorldAC.Play("GameOver");
		}
	}
}
