// Replacement for Rewired (not served by NuGet): Rewired.Data.UserDataStore_PlayerPrefs, which saves the players' controller maps and behaviours to PlayerPrefs.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Rewired.Data
{
    /// <summary>
    /// Saves each player's controller maps (JSON lists of bindings, with the action ids known at save time) and input
    /// behaviours under keys made from playerPrefsKeyPrefix (joystick assignments and calibration are not saved). It
    /// registers with ReInput in Awake and loads at once; ReInput.Reset and a joystick's connection load again.
    /// </summary>
    public class UserDataStore_PlayerPrefs : MonoBehaviour
    {
        private const int PlayerPrefsKeyVersion = 2;

        [SerializeField]
        private string _playerPrefsKeyPrefix = "RewiredSaveData";

        public string playerPrefsKeyPrefix
        {
            get => _playerPrefsKeyPrefix;
            set => _playerPrefsKeyPrefix = value;
        }

        public string playerPrefsKey_controllerAssignments => _playerPrefsKeyPrefix + "|ControllerAssignments";

        public string GetInputBehaviorPlayerPrefsKey(Player player, int inputBehaviorId)
            => _playerPrefsKeyPrefix + "|playerName=" + player.name + "|inputBehaviorId=" + inputBehaviorId;

        public string GetControllerMapPlayerPrefsKey(Player player, ControllerIdentifier controllerIdentifier, int categoryId, int layoutId, int ppKeyVersion)
            => _playerPrefsKeyPrefix + "|playerName=" + player.name + "|controllerType=" + controllerIdentifier.controllerType
                + "|hardwareIdentifier=" + controllerIdentifier.hardwareIdentifier + "|categoryId=" + categoryId + "|layoutId=" + layoutId
                + "|ppKeyVersion=" + ppKeyVersion;

        public string GetControllerMapKnownActionIdsPlayerPrefsKey(Player player, ControllerIdentifier controllerIdentifier, int categoryId, int layoutId,
            int ppKeyVersion)
            => GetControllerMapPlayerPrefsKey(player, controllerIdentifier, categoryId, layoutId, ppKeyVersion) + "|knownActionIds";

        public string GetJoystickCalibrationMapPlayerPrefsKey(Joystick joystick)
            => _playerPrefsKeyPrefix + "|controllerType=Joystick|hardwareIdentifier=" + joystick.identifier.hardwareIdentifier + "|calibrationMap";

        public void Save()
        {
            foreach (var player in ReInput.players.AllPlayers)
            {
                // Only buttonDeadZone of each behaviour is written here, whereas Rewired's store
                // writes the whole behaviour, so the behaviour's other settings are neither saved
                // nor restored by this stub.
                foreach (var b in player._behaviors)
                    PlayerPrefs.SetString(GetInputBehaviorPlayerPrefsKey(player, b.id), JsonConvert.SerializeObject(new BehaviorData { buttonDeadZone = b.buttonDeadZone }));
                foreach (var map in player._maps.Where(m => ReInput.mapping.MapCategories.Any(c => c.id == m.categoryId && c.userAssignable)))
                {
                    var data = map._elementMaps.Select(e => new ElementMapData
                    {
                        actionId = e.actionId,
                        elementIdentifierId = e.elementIdentifierId,
                        elementType = e.elementType,
                        axisRange = e.axisRange,
                        axisContribution = e.axisContribution,
                        invert = e.invert
                    });
                    // Each map is written as JSON from these six binding fields only, where
                    // Rewired's store writes the whole map as XML; a key saved by one format
                    // cannot be read by the other even though the key strings match.
                    PlayerPrefs.SetString(MapKey(player, map), JsonConvert.SerializeObject(data));
                    PlayerPrefs.SetString(KnownIdsKey(player, map), JsonConvert.SerializeObject(ReInput.mapping.Actions.Select(a => a.id)));
                }
            }
            PlayerPrefs.Save();
        }

        /// <summary>Puts back the saved behaviours and maps of the assigned controllers; actions unknown when saving keep their defaults.</summary>
        public void Load()
        {
            foreach (var player in ReInput.players.AllPlayers)
            {
                foreach (var b in player._behaviors)
                {
                    var key = GetInputBehaviorPlayerPrefsKey(player, b.id);
                    if (PlayerPrefs.HasKey(key))
                        b.buttonDeadZone = JsonConvert.DeserializeObject<BehaviorData>(PlayerPrefs.GetString(key)).buttonDeadZone;
                }
                foreach (var c in player._controllers.ToList())
                    LoadMaps(player, c);
            }
        }

        internal void LoadMaps(Player player, Controller controller)
        {
            foreach (var map in player._maps.Where(m => m.controller == controller))
            {
                var key = MapKey(player, map);
                if (!PlayerPrefs.HasKey(key))
                    continue;
                var data = JsonConvert.DeserializeObject<List<ElementMapData>>(PlayerPrefs.GetString(key));
                var knownKey = KnownIdsKey(player, map);
                var known = PlayerPrefs.HasKey(knownKey)
                    ? JsonConvert.DeserializeObject<List<int>>(PlayerPrefs.GetString(knownKey))
                    : data.Select(d => d.actionId).ToList();
                map._elementMaps.RemoveAll(e => known.Contains(e.actionId));
                foreach (var d in data.Where(d => ReInput.mapping.GetAction(d.actionId) != null))
                    map.CreateElementMap(d.actionId, d.axisContribution, d.elementIdentifierId, d.elementType, d.axisRange, d.invert);
            }
        }

        private string MapKey(Player player, ControllerMap map)
            => GetControllerMapPlayerPrefsKey(player, map.controller.identifier, map.categoryId, map.layoutId, PlayerPrefsKeyVersion);

        private string KnownIdsKey(Player player, ControllerMap map)
            => GetControllerMapKnownActionIdsPlayerPrefsKey(player, map.controller.identifier, map.categoryId, map.layoutId, PlayerPrefsKeyVersion);

        private void Awake()
        {
            ReInput.RegisterDataStore(this);
        }

        private void OnDestroy()
        {
            ReInput.UnregisterDataStore(this);
        }

        internal sealed class ElementMapData
        {
            public int actionId;
            public int elementIdentifierId;
            public ControllerElementType elementType;
            public AxisRange axisRange;
            public Pole axisContribution;
            public bool invert;
        }

        internal sealed class BehaviorData
        {
            public float buttonDeadZone;
        }
    }
}
