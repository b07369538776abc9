using System;
using System.Globalization;

namespace Utils
{
    /// <summary>
    /// Text conversions used when building SQL and reading lists.
    /// </summary>
    public static class UtilStr
    {
        /// <summary>A date as the text that a text-file database compares with.</summary>
        public static string FromDateTimeToString(DateTime pFecha)
        {
            return pFecha.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
    }
}
