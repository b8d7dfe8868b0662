/*
 * An empty asset, used only as a type token that tutorial objects and observers compare.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TutorialObserverObjectType", menuName = "CustomScriptables/Tutorial/ObserveObjectType")]
public class TutorialObserverObjectType : CustomScriptableObject
{

}
