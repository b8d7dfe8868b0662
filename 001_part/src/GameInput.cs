/*
 * Owns the game's Rewired and Steam input setup as a singleton. Players "P1" and "P2" are looked
 * up lazily and cached. When the Steam overlay opens, every controller of every player is
 * disabled, and it is re-enabled when the overlay closes. A reset deletes the PlayerPrefs keys
 * Rewired saved, then resets Rewired and raises OnRewiredReset. Player two can be added to or
 * removed from the UI input module's player list.
 */
using System.Collections.Generic;
using System.Linq;
using Rewired;
using Rewired.Data;
using Rewired.Integration.UnityUI;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;


public class GameInput : Singleton<GameInput>
{
    /// <summary>
    /// Cached players, filled on first access and cleared by a reset so the next access looks them
    /// up again.
    /// </summary>
    private Player _inputP1;
    private Player _inputP2;

    public VoidGameEvent OnRewiredReset;

    [SerializeField]
    private RewiredStandaloneInputModule _rewiredStandaloneInputModule;
    public CustomEventSystem CustomEventSystem;

    public InputManager InputManager;

    /// <summary>
    /// Data store that saves player preferences to PlayerPrefs.
    /// </summary>
    public UserDataStore_PlayerPrefs UserDataStorePlayerPrefs;

    public Player InputP1
    {
        get
        {
            if (_inputP1 == null)
                _inputP1 = ReInput.players.GetPlayer("P1");
            return _inputP1;
        }
    }

    public Player InputP2
    {
        get
        {
            if (_inputP2 == null)
                _inputP2 = ReInput.players.GetPlayer("P2");
            return _inputP2;
        }
    }

    /// <summary>
    /// Mirrors the overlay state from the last Steam callback; it stays false when Steam is not
    /// initialized.
    /// </summary>
    private bool _steamOverlayIsOpen;
    /// <summary>
    /// Holds the callback registration; keeping it in a field keeps it alive for as long as this
    /// object is.
    /// </summary>
    private Callback<GameOverlayActivated_t> _gameOverlayActivated;

    /// <summary>
    /// Reports false when no instance exists, so callers need no null check.
    /// </summary>
    public static bool SteamOverlayIsOpen 
    {
        get 
        {
            if(Instance == null)
                return false;
            return Instance._steamOverlayIsOpen;
        }
    }

    private void Start()
    {
        // Without an initialized Steam manager, neither Steam Input nor the overlay callback is
        // set up.
        if (!SteamManager.Initialized)
            return;

        SteamInput.Init();
        _gameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivate);
    }

    private void OnGameOverlayActivate(GameOverlayActivated_t pCallback) 
    {
        // Steam reports an active overlay as 1; controllers are enabled only while it is closed.
        _steamOverlayIsOpen = pCallback.m_bActive == 1;
        ChangeControllerEnabled(!_steamOverlayIsOpen);
    }

    private void ChangeControllerEnabled(bool enabled) 
    {
        // All Players
        foreach (var player in ReInput.players.Players)
        {
            // All Controllers assigned to this Player
            foreach (var controller in player.controllers.Controllers)
                controller.enabled = enabled;
        }
    }

    public static void ResetRewired()
    {
        if (Instance == null)
            return;

        Instance.ProcessResetRewired();
    }

    /// <summary>
    /// The prefs are cleared before ReInput.Reset, while ReInput.players still lists the players
    /// whose keys are built from them.
    /// </summary>
    private void ProcessResetRewired() 
    {
        _inputP2 = null;
        _inputP1 = null;
        ResetUserDataStorePlayerPrefsToDefault();
        ReInput.Reset();

        // After the reset, Steam Input is given one frame of processing when Steam is running.
        if (SteamManager.Initialized)
            SteamInput.RunFrame();

        OnRewiredReset.Trigger();
    }

    /// <summary>
    /// Clears all PlayerPrefs saved by Rewired.
    /// </summary>
    public void ResetUserDataStorePlayerPrefsToDefault()
    {
        // Controller assignments are stored under one key shared by all players.
        if (PlayerPrefs.HasKey(UserDataStorePlayerPrefs.playerPrefsKey_controllerAssignments))
            PlayerPrefs.DeleteKey(UserDataStorePlayerPrefs.playerPrefsKey_controllerAssignments);

        var players = ReInput.players.AllPlayers;
        for (int i = 0; i < players.Count; i++)
        {
            var player = players[i];

            // Input Behaviors - key is based on input behavior id - clearing them will make all input behaviors revert to the default
            RemoveControlInputBehaviour(player);

            // Keyboard and mouse with id 0 are fetched again for each player, so their maps are
            // cleared per player.
            var keyboard = ReInput.controllers.GetController(ControllerType.Keyboard, 0);
            var mouse = ReInput.controllers.GetController(ControllerType.Mouse, 0);

            // Clear controller maps for default hardware controllers
            RemoveControMapKeys(keyboard, player);
            RemoveControMapKeys(mouse, player);

            // Clear controller maps for joysticks
            foreach (var joystick in player.controllers.Joysticks)
            {
                RemoveControMapKeys(joystick, player);
                RemoveJoystickCalibrationKey(joystick);
            }
        }

        // Save the prefs to disk - not necessary but we may as well
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Remove player behavior keys saved into PlayerPrefs.
    /// </summary>
    private void RemoveControlInputBehaviour(Player player) 
    {
        var behaviours = ReInput.mapping.GetInputBehaviors(player.id);
        for (int i = 0; i < behaviours.Count; i++)
        {
            var key = UserDataStorePlayerPrefs.GetInputBehaviorPlayerPrefsKey(player, behaviours[i].id);

            if (PlayerPrefs.HasKey(key))
                PlayerPrefs.DeleteKey(key);
        }
    }

    /// <summary>
    /// Remove controller map keys saved into PlayerPrefs.
    /// </summary>
    /// <param name="controller">Contorller to be changed.</param>
    /// <param name="player">Player that the controller works off input from.</param>
    private void RemoveControMapKeys(Controller controller, Player player) 
    {
        // Only user-assignable categories are visited; for each one, every layout of this
        // controller type has both its map key and its known-action-ids key removed.
        var mapCats = ReInput.mapping.MapCategories;
        for (int i = 0; i < mapCats.Count; i++)
        {
            var mapCat = mapCats[i];
            if (!mapCat.userAssignable)
                continue;

            var layouts = ReInput.mapping.MapLayouts(controller.type);

            for (int k = 0; k < layouts.Count ; k++)
            {
                var layout = layouts[k];

                // Delete PlayerPrefs saved keys
                var mapPlayerPrefsKey = UserDataStorePlayerPrefs.GetControllerMapPlayerPrefsKey(player, controller.identifier, mapCat.id, layout.id, 2);
                
                if(PlayerPrefs.HasKey(mapPlayerPrefsKey))
                    PlayerPrefs.DeleteKey(mapPlayerPrefsKey);

                var mapKnownActionIdsPlayerPrefsKey = UserDataStorePlayerPrefs.GetControllerMapKnownActionIdsPlayerPrefsKey(player, controller.identifier, mapCat.id, layout.id, 2);

                if (PlayerPrefs.HasKey(mapKnownActionIdsPlayerPrefsKey))
                    PlayerPrefs.DeleteKey(mapKnownActionIdsPlayerPrefsKey);
            }
        }
    }

    /// <summary>
    /// Remove joystick calibration key saved into PlayerPrefs.
    /// </summary>
    /// <param name="joystick">Joystick to reset calibration PlayerPrefs.</param>
    private void RemoveJoystickCalibrationKey(Joystick joystick) 
    {
        // Delete PlayerPrefs calibration map key
        var calibrationKey = UserDataStorePlayerPrefs.GetJoystickCalibrationMapPlayerPrefsKey(joystick);
            
        if(PlayerPrefs.HasKey(calibrationKey))
            PlayerPrefs.DeleteKey(calibrationKey);
    }

    /// <summary>
    /// The module's ids array is copied into a list and written back only when P2 is missing, so
    /// repeated calls never add a duplicate.
    /// </summary>
    public void AddP2OnRewiredModule() 
    {
        var ids = _rewiredStandaloneInputModule.RewiredPlayerIds.ToList();
        var index = ids.FindIndex(x => x == InputP2.id);
        if (index < 0)
        {
            ids.Add(InputP2.id);
            _rewiredStandaloneInputModule.RewiredPlayerIds = ids.ToArray();
        }
    }
    
    /// <summary>
    /// Written back only when P2 is present; List.Remove drops its first occurrence.
    /// </summary>
    public void RemoveP2FromRewiredModule() 
    {
        var ids = _rewiredStandaloneInputModule.RewiredPlayerIds.ToList();
        var index = ids.FindIndex(x => x == InputP2.id);
        if (index > -1)
        {
            ids.Remove(InputP2.id);
            _rewiredStandaloneInputModule.RewiredPlayerIds = ids.ToArray();
        }
    }
}
