// Stand-in for SRF's SRFileUtil, the helper library bundled with SRDebugger (an Asset Store package, not on NuGet): formats a byte count for people to read.
using System.Globalization;

public static class SRFileUtil
{
    private static readonly string[] Units = { "B", "KB", "MB", "GB", "TB", "PB", "EB" };

    /// <summary>A byte count in the largest 1024-based unit that keeps it at least 1, e.g. 1536 gives "1.5 KB".</summary>
    public static string GetBytesReadable(long i)
    {
        bool negative = i < 0;
        ulong magnitude = negative ? (ulong)(-(i + 1)) + 1UL : (ulong)i;
        int unit = 0;
        double value = magnitude;
        while (value >= 1024d && unit < Units.Length - 1)
        {
            value /= 1024d;
            unit++;
        }
        string number = unit == 0
            ? magnitude.ToString(CultureInfo.InvariantCulture)
            : value.ToString("0.###", CultureInfo.InvariantCulture);
        return (negative ? "-" : "") + number + " " + Units[unit];
    }
}
