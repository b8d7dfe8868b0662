using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Operador de cinemáticas
/// </summary>
[CreateAssetMenu(fileName = "CinematicGroup", menuName = "GameLevel/CinematicGroup")]
public class CinematicGroup : ScriptableObject
{
    /// <summary>
    /// Listado de cinemáticas
    /// </summary>
    public List<CinematicTimeProgressInfo> Cinematics = new List<CinematicTimeProgressInfo>();

    /// <summary>
    /// Obtiene la lista completa de progress
    /// </summary>
    /// <returns></returns>
    public List<GameTimeProgressExecution> GetProgressObjects()
    {
        // The cast gives null for any entry that is not a GameTimeProgressExecution, so the result
        // can hold nulls.
        return Cinematics.Select(x => x as GameTimeProgressExecution).ToList();
    }
}
