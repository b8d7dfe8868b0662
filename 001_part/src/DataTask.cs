/*
 * A completion flag that coroutines can wait on through AwaitFinish. The generic form also holds
 * the DataResult: FinishTask stores a given result, and Error stores a failed one with a null
 * payload.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DataTask
{
    public bool Finish { get; protected set; }


    public IEnumerator AwaitFinish()
    {
        while (Finish == false) yield return null;
    }
}

public class DataTask<T> : DataTask where T : class
{
    public DataResult<T> Result { get; protected set; }

    public void FinishTask(DataResult<T> result)
    {
        Finish = true;
        Result = result;
    }

    public void Error(string message)
    {
        Finish = true;
        Result = new DataResult<T>(null, false, message);
    }
}
