/*
 * Hosts a serialized GameTimeProgressExecution on a scene object, naming it after the GameObject
 * when its Name is blank, and forwards ForceFinish to it. The naming method is virtual, so
 * subclasses can supply another default.
 */
using UnityEngine;

public class GameTimeProgressBehaviour : MonoBehaviour
{
    [SerializeField]
    protected GameTimeProgressExecution _gameTimeProgressExecution = default(GameTimeProgressExecution);

    public GameTimeProgressExecution GetGameProgressObject()
    {
        GenerateGameProgressObjectName();

        return _gameTimeProgressExecution;
    }

    public void ForceFinish()
    {
        _gameTimeProgressExecution.ForceFinish();
    }

    protected virtual void OnEnable()
    {
        GenerateGameProgressObjectName();
    }

    protected virtual void GenerateGameProgressObjectName()
    {
        if (!string.IsNullOrWhiteSpace(_gameTimeProgressExecution.Name))
            return;

        _gameTimeProgressExecution.Name = gameObject.name;
    }
}
