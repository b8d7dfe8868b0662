/*
 * Runs a test scene where a UI panel spawns enemies and bullets and sets up paths, backgrounds and
 * levels. Start fills each dropdown from its serialized list in list order, so a dropdown's value
 * indexes that list directly, except the levels dropdown, whose first entry is "None". Every
 * Update copies the chosen curves and typed delays into _pathSetup and moves the spawn point under
 * the held mouse, so spawns use the panel's current state. Spawned enemies are tracked in
 * _spawnedEnemyList and leave it through their OnDestroy event; the batch buttons act on that
 * list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class EnemyTestingSceneScript : MonoBehaviour {
    /// <summary>
    /// Entries can compare equal to null once Unity has destroyed the enemy, which is why the loops
    /// below skip nulls.
    /// </summary>
    private List<EnemyBase> _spawnedEnemyList = new List<EnemyBase>();
    public GameObject MenuHolder;
    public List<GameObject> enemyPrefabsList;
    public List<GameObject> bulletPrefabsList;
    [SerializeField]
    private GameObjectSpawner objectSpawner;
    [SerializeField]
    private Dropdown _enemiesDropdown;
    [SerializeField]
    private Dropdown _bulletsDropdown;
    [SerializeField]
    private Toggle _setSpawnToggle;
    [SerializeField]
    private Toggle _UsePathToggle;
    public GameObject spawnPositionHolder;
    [SerializeField]
    private WaveObjectSetup _pathSetup;
    [SerializeField]
    private Dropdown _entryPathDropDown;
    [SerializeField]
    private Dropdown _midPathDropDown;
    [SerializeField]
    private Dropdown _endPathDropDown;
    [SerializeField]
    private Dropdown _bgsDropDown;
    [SerializeField]
    private List<PathCurve> _curves = new List<PathCurve>();
    [SerializeField]
    private List<LevelBackground> _backgrounds = new List<LevelBackground>();
    private LevelBackground _currentBackground;
    private CanvasGroup _canvasGroup;

    [SerializeField]
    private Dropdown _levelsDropdown;
    [SerializeField]
    private List<GameLevelData> _levels;
    private BaseLevelEnvironment _currentLevel;

    [SerializeField]
    private Text _inEntryDelay;
    [SerializeField]
    private Text _outEntryDelay;
    [SerializeField]
    private Text _inMidDelay;
    [SerializeField]
    private Text _outMidDelay;
    [SerializeField]
    private Text _inOutDelay;
    [SerializeField]
    private Text _outOutDelay;
    [SerializeField]
    private GameLevelEnvironment _environment;

    private void Start() {
        _enemiesDropdown.ClearOptions();
        _bulletsDropdown.ClearOptions();
        _entryPathDropDown.ClearOptions();
        _midPathDropDown.ClearOptions();
        _endPathDropDown.ClearOptions();
        _bgsDropDown.ClearOptions();
        _levelsDropdown.ClearOptions();
        // Needed by the Escape toggle in Update, so this object must carry a CanvasGroup.
        _canvasGroup = GetComponent<CanvasGroup>();
        
        _bgsDropDown.AddOptions(GetBackgroundsList(_backgrounds));
        _entryPathDropDown.AddOptions(GetPathListNames(_curves));
        _midPathDropDown.AddOptions(GetPathListNames(_curves));
        _endPathDropDown.AddOptions(GetPathListNames(_curves));
        _enemiesDropdown.AddOptions(GetListNames(enemyPrefabsList));
        _bulletsDropdown.AddOptions(GetListNames(bulletPrefabsList));
        _levelsDropdown.AddOptions(GetLevelsList());
    }

    private List<Dropdown.OptionData> GetLevelsList() {
        List<Dropdown.OptionData> dataList = new List<Dropdown.OptionData>();
        // Index 0 stands for no level; real levels start at index 1.
        dataList.Add(new Dropdown.OptionData("None"));
        foreach (var levelData in _levels) {
            Dropdown.OptionData opdata = new Dropdown.OptionData();
            opdata.text = levelData.name;
            dataList.Add(opdata);
        }
        return dataList;
    }

    private List<Dropdown.OptionData> GetBackgroundsList(List<LevelBackground> backgrounds) {
        List<Dropdown.OptionData> dataList = new List<Dropdown.OptionData>();
        foreach (var background in backgrounds) {
            Dropdown.OptionData opdata = new Dropdown.OptionData();
            opdata.text = background.name;
            // The first SpriteRenderer found in the background supplies the option's icon; without
            // one the option has no image.
            opdata.image = background.GetComponentInChildren<SpriteRenderer>()?.sprite;
            dataList.Add(opdata);
        }
        return dataList;
    }

    /// <summary>
    /// Takes a _backgrounds index; the previous instance is destroyed first, so only one background
    /// from this panel exists at a time.
    /// </summary>
    public void ChangeBackground(int currentBG) {
        if (_currentBackground != null) {
            Destroy(_currentBackground.gameObject);
        }
        _currentBackground = Instantiate(_backgrounds[currentBG]);
    }

    private List<Dropdown.OptionData> GetPathListNames(List<PathCurve> curves) {
        List<Dropdown.OptionData> dataList = new List<Dropdown.OptionData>();
        foreach (var curve in curves) {
            Dropdown.OptionData opdata = new Dropdown.OptionData();
            opdata.text = curve.name;
            dataList.Add(opdata);
        }
        return dataList;
    }

    private void Update() {
        // The spawn point follows the pointer only while the left button is held, the spawn toggle
        // is on and the pointer is not over UI, so clicking panel controls leaves it in place.
        if (Input.GetMouseButton(0) && _setSpawnToggle.isOn) {
            if (!EventSystem.current.IsPointerOverGameObject()) {
                Vector3 t = Camera.main.ScreenToWorldPoint(Input.mousePosition).WithZ(0);
                spawnPositionHolder.transform.position = t;
            }
        }
        _pathSetup.TilePosition = spawnPositionHolder.transform.position;
        UpdatePathValue();
        // Being the last sibling keeps this panel drawn above the other UI under the same parent.
        transform.SetAsLastSibling();
        // Escape flips the panel between hidden (alpha 0) and shown (alpha 1); the early return
        // keeps the second assignment from undoing the first.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            if (_canvasGroup.alpha > 0) {
                _canvasGroup.alpha = 0f;
                return;
            }
            _canvasGroup.alpha = 1f;
        }
    }

    public void UpdatePathValue() {
        // Each path dropdown was filled from _curves in the same order, so its value is the
        // curve's index.
        _pathSetup.EntryPath.MoveConfig.Curve = _curves[_entryPathDropDown.value];
        _pathSetup.MidPath.MoveConfig.Curve = _curves[_midPathDropDown.value];
        _pathSetup.EndPath.MoveConfig.Curve = _curves[_endPathDropDown.value];
        _pathSetup.EntryPath.MoveConfig.Delay.InDealy = GetTextFloat(_inEntryDelay.text);
        _pathSetup.EntryPath.MoveConfig.Delay.OutDelay = GetTextFloat(_outEntryDelay.text);
        _pathSetup.MidPath.MoveConfig.Delay.InDealy = GetTextFloat(_inMidDelay.text);
        _pathSetup.MidPath.MoveConfig.Delay.OutDelay = GetTextFloat(_outMidDelay.text);
        _pathSetup.EndPath.MoveConfig.Delay.InDealy = GetTextFloat(_inOutDelay.text);
        _pathSetup.EndPath.MoveConfig.Delay.OutDelay = GetTextFloat(_outOutDelay.text);
    }

    /// <summary>
    /// Example: "2.5" gives 2.5, "-1" gives positive infinity, and empty or non-numeric text gives
    /// 0.
    /// </summary>
    private float GetTextFloat(string text) {
        float _value = 0f;
        if (float.TryParse(text, out _value)) {
            if (_value < 0f) {
                return float.PositiveInfinity;
            }
            return _value;
        }
        return 0f;
    }

    public void ToggleMenu() {
        MenuHolder.SetActive(!MenuHolder.activeSelf);
    }

    /// <summary>
    /// Picks the first prefab whose name equals the selected option text and hands it to the
    /// spawner; the cast requires the spawner's Source to be a SingleSpawnSource.
    /// </summary>
    private void SetupObjectSpawn(Dropdown dropdown, List<GameObject> objList) {
        ((SingleSpawnSource)objectSpawner.Source).SetPrefab(GetGameObjectFromListByName(dropdown.options[dropdown.value].text, objList));
    }

    private List<Dropdown.OptionData> GetListNames(List<GameObject> list) {
        var dataList = new List<Dropdown.OptionData>();
        foreach (var obj in list) {
            Dropdown.OptionData opdata = new Dropdown.OptionData();
            opdata.text = obj.name;
            opdata.image = obj.GetComponentInChildren<SpriteRenderer>()?.sprite;
            dataList.Add(opdata);
        }
        return dataList;
    }

    /// <summary>
    /// Returns null when no name matches.
    /// </summary>
    private GameObject GetGameObjectFromListByName(string name, List<GameObject> list) {
        foreach (var _obj in list) {
            if (_obj.name == name) {
                return _obj;
            }
        }
        return null;
    }

    public void OnSpawnEnemyClick() {
        SetupObjectSpawn(_enemiesDropdown, enemyPrefabsList);
        var prefab = objectSpawner.Spawn(spawnPositionHolder);
        var _grabbedEnemyBase = prefab.GetComponent<EnemyBase>();
        _spawnedEnemyList.Add(_grabbedEnemyBase);
        // Keeps the list current by removing the enemy when its OnDestroy event fires.
        _grabbedEnemyBase.OnDestroy.Register(Obj => {
            RemoveEnemyFromList((EnemyBase)Obj);
        });
        // Shooters attack in a loop; when the enemy also has a WaveObject, TryAttack is called
        // once its entry path finishes.
        var shooter = prefab.GetComponent<EnemyShooter>();
        if (shooter != null) {
            var wave = prefab.GetComponent<WaveObject>();
            shooter.SetAttackInLoop(true);
            if (wave != null) {
                wave.OnEntryPathFinish.Register(() => {
                    shooter.TryAttack();
                });
            }
        }
        // With the path toggle on, the enemy runs the panel's current path setup; an enemy without
        // a WaveObject gets no path.
        if (_UsePathToggle.isOn) {
            var wave = prefab.GetComponent<WaveObject>();
            if (wave == null) {
                return;
            }
            wave.Setup(_pathSetup);
            wave.StartWaveLogic();
        }
    }

    public void OnSpawnBulletClick() {
        SetupObjectSpawn(_bulletsDropdown, bulletPrefabsList);
        objectSpawner.Spawn(spawnPositionHolder);
    }

    public void OnDestroyAllEnemies() {
        // Walking from the end keeps indices valid if destroying an enemy removes it from the list
        // through its OnDestroy handler.
        for (int i = _spawnedEnemyList.Count; i > 0; i--) {
            var _tempEnemy = _spawnedEnemyList[i - 1];
            if (_tempEnemy == null) {
                continue;
            }
            _tempEnemy.DestroyThis();
        }
    }

    public void OnDamageAllEnemies() {
        for (int i = _spawnedEnemyList.Count; i > 0; i--) {
            var _tempEnemy = _spawnedEnemyList[i - 1];
            if (_tempEnemy == null) {
                continue;
            }
            _tempEnemy.GetDamageableBehaviour().ForceDamageTaken();
        }
    }

    public void RemoveEnemyFromList(EnemyBase enemy) {
        _spawnedEnemyList.Remove(enemy);
    }

    /// <summary>
    /// Asks each tracked enemy that has a WaveObject to switch to its next path.
    /// </summary>
    public void OnProceedToNextPathClick() {
        for (int i = _spawnedEnemyList.Count; i > 0; i--) {
            var _tempEnemy = _spawnedEnemyList[i - 1];
            if (_tempEnemy == null) {
                continue;
            }
            var wave = _tempEnemy.GetComponent<WaveObject>();
            if (wave != null) {
                wave.MoveToNextPath();
            }
        }
    }

    public void SelectLevel() {
        // Choosing "None" only removes the current level, if any, and leaves enemies and heroes in
        // place.
        if(_levelsDropdown.value == 0) {
            if (_currentLevel != null) {
                _currentLevel.ForceDestroy();
                _currentLevel = null;
                return;
            }
            return;
        }
        // Tracked enemies go first, then every EnemyBase still in the scene, including ones not
        // spawned here, and every hero, so the new level starts without leftovers.
        OnDestroyAllEnemies();
        var allenemies = FindObjectsOfType<EnemyBase>();
        foreach(var enemy in allenemies) {
            if (enemy == null) {
                continue;
            }
            enemy.ForceDestroy();
        }
        var allHeroes = FindObjectsOfType<HeroController>();
        foreach(var hero in allHeroes) {
            Destroy(hero.gameObject);
        }
        
        if (_currentLevel != null) {
            _currentLevel.ForceDestroy();
        }
        _currentLevel = Instantiate(_environment);
        // The value is shifted by one for the "None" entry; for example value 2 loads _levels[1].
        _currentLevel.Setup(_levels[_levelsDropdown.value - 1]);
        _currentLevel.Build();
        // The level starts one second after it is built.
        Invoke("StartSelectedLevel", 1f);
    }

    /// <summary>
    /// Called by name through Invoke in SelectLevel, so renaming it breaks the delayed start.
    /// </summary>
    public void StartSelectedLevel() {
        _currentLevel.StartLogic();
    }
}
