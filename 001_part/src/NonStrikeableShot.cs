/*
 * Raises OnStrikeNonStrikeableShot when the strike info asks to destroy non-strikeable shots;
 * other strikes are ignored.
 */
using UnityEngine;

public class NonStrikeableShot : MonoBehaviour
{
    public VoidGameEvent OnStrikeNonStrikeableShot;
    public void OnStrike(IStrikeObject strikeObject, StrikeInfo info)
    {   
        if(info.DestroyNonStrikeableShots)
        {
            OnStrikeNonStrikeableShot.Trigger();
        }
    }
}
