using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Holds the game's single EventSystem, kept across scenes, so UI code can select objects
/// through CustomEventSystem.EventSystem.
/// </summary>
public class CustomEventSystem : Singleton<CustomEventSystem>
{
    [SerializeField] private EventSystem _eventSystem;

    public static EventSystem EventSystem => Instance._eventSystem;

    protected override void Awake()
    {
        base.Awake();
        if (_instance != this)
            return;

        if (_eventSystem == null)
            _eventSystem = GetComponent<EventSystem>();
        if (_eventSystem == null)
            _eventSystem = gameObject.AddComponent<EventSystem>();
    }
}
