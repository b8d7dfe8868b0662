/*
 * Runs a coroutine on a MonoBehaviour and catches any exception thrown by its enumerator. The
 * outcome is reported through a single callback.
 */
using System;
using System.Collections;
using UnityEngine;

public static class CoroutineUtils
{
    public static Coroutine StartThrowingCoroutine(this MonoBehaviour monoBehaviour, IEnumerator enumerator, Action <Exception> done)
    {
        return monoBehaviour.StartCoroutine(RunThrowingIterator(enumerator, done));
    }
    public static IEnumerator RunThrowingIterator(IEnumerator enumerator, Action<Exception> done)
    {
        while (true)
        {
            object current;
            // C# does not allow yield return inside a try that has a catch, so the step is taken
            // in here and the value is yielded after the block.
            try
            {
                if (!enumerator.MoveNext())
                    break;
                current = enumerator.Current;
            }
            catch (Exception e)
            {
                // done receives the exception and the coroutine stops. On normal completion done
                // receives null instead.
                done(e);
                yield break;
            }
            yield return current;
        }
        done(null);
    }
}
