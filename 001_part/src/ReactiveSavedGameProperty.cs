/*
 * Concrete, Serializable ReactiveProperty<GameData> used as ReactiveSavedGame's property type.
 */
using UniRx;

[System.Serializable]
public class ReactiveSavedGameProperty : ReactiveProperty<GameData>
{
    
}
