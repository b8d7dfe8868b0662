using UnityEngine;

/// <summary>
/// Identity of a character (hero, enemy or buddy): its Id and the name shown to the player.
/// </summary>
public class BaseProfile : MonoBehaviour
{
    [SerializeField] private string _id;
    [SerializeField] private string _fantasyName;

    public string Id => _id;
    public string FantasyName => _fantasyName;

    /// <summary>
    /// Copies this profile's values into the given one.
    /// </summary>
    public void Clone(ref BaseProfile profile)
    {
        profile._id = _id;
        profile._fantasyName = _fantasyName;
    }
}
