/*
 * Exposes a serialized progress segment from a scene object, filling its Name with the
 * GameObject's name when left blank, both on enable and whenever the segment is fetched.
 */
using UnityEngine;

public class GameProgressObjectBehaviour : MonoBehaviour
{
    [SerializeField]
    GameProgressObject _gameProgressObject = default(GameProgressObject);

    public GameProgressObject GetGameProgressObject()
    {
        GenerateGameProgressObjectName();

        return _gameProgressObject;
    }

    private void OnEnable()
    {
        GenerateGameProgressObjectName();
    }

    void GenerateGameProgressObjectName()
    {
        if (!string.IsNullOrWhiteSpace(_gameProgressObject.Name))
            return;

        _gameProgressObject.Name = gameObject.name;
    }
}
