/*
 * Adds nothing to VisualBase and serves as the base type for bullet visuals such as
 * BulletBallVisual.
 */
using UnityEngine;

public class BulletBaseVisual : VisualBase
{
    
}
