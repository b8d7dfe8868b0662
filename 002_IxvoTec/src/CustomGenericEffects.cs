/*
 * Coroutine that jitters an object's position each frame by random offsets scaled per axis, then
 * returns it to where it started.
 */
using System.Collections;
using UnityEngine;

public static class CustomGenericEffects 
{
    public static IEnumerator ShakeRoutine(GameObject obj, Vector2 force, float duration)
    {
        var time = 0.0f;
        var startPos = obj.transform.position;
        var totalMoved = Vector3.zero;

        while (time < duration )
        {
            var sphere = Random.insideUnitSphere;
            var force2 = new Vector3(force.x * sphere.x, force.y * sphere.y);
            // Offsets are never undone per frame; totalMoved sums them so the end check can tell
            // whether anything else moved the object.
            totalMoved += force2;

            obj.transform.position += force2;
          
            time += Time.deltaTime;
            yield return new WaitForSeconds(Time.deltaTime);
        }
        
        //Just for safety :P
        if(obj.transform.position == startPos + totalMoved)
        obj.transform.position = startPos;
    }
}
