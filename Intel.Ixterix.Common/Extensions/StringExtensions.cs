namespace Intel.Ixterix.Common.Extensions
{
    using System.Globalization;

    /// <summary>
    /// Defines extension methods for strings
    /// </summary>
    public static class StringExtensions
    {
        public static string FormatInvariant(this string format, params object[] args)
        {
            // The invariant culture keeps numbers and dates the same on every machine, e.g. 1.5
            // never becomes 1,5.
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }
    }
}
