/*
 * Save slot variant that adds nothing to the SaveSlotObject base behaviour.
 */
using UnityEngine;

public class EmptySaveSlot : SaveSlotObject
{

}
