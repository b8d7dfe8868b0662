/*
 * Holds the outcome of a data operation: a success flag and message, plus, in the generic form,
 * the resulting object. That object is null when DataTask.Error builds the result.
 */
using System;

public class DataResult
{
    public bool Success { get; protected set; }
    public string Message { get; protected set; }

    public DataResult(bool sucess, string message)
    {
        Success = sucess;
        Message = message;
    }
}

public class DataResult<T> : DataResult where T : class
{
    public T Result { get; protected set; }

    public DataResult(T result, bool sucess, string message = "") : base(sucess, message)
    {
        Result = result;
    }

    public override string ToString()
    {
        // Reports only the payload's type name, not its contents.
        return "Result Success: " + Success.ToString() + " Message: " + Message + " Object: " +
               typeof(T).Name;
    }
}
