using System;

namespace BelvoFen
{
    /// <summary>
    /// Line end that closes every collected message.
    /// </summary>
    public static class Endl
    {
        public static readonly string endl = Environment.NewLine;
    }
}
