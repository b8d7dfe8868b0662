/*
 * Holds one captured log entry. ExtractString renders it as message then stack trace, framed by
 * blank lines so concatenated entries stay apart.
 */
using System;
using System.Text;
using UnityEngine;

public struct LogMessage
{
    public string Log;

    public string StackTrace;

    public LogType Type;

    public string ExtractString()
    {
        StringBuilder builder = new StringBuilder();

        builder.AppendLine("");

        builder.AppendLine(Log);

        builder.AppendLine(StackTrace);

        builder.AppendLine("");

        return builder.ToString();
    }
}
