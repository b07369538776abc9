using System;
using System.Collections.Generic;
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

        /// <summary>The non-blank parts of a list such as "A+B+C", trimmed; empty for none.</summary>
        public static List<string> GetListFromString(string pLista, char pSeparador)
        {
            List<string> wLista = new List<string>();
            foreach (string wParte in (pLista ?? string.Empty).Split(pSeparador))
            {
                if (!string.IsNullOrWhiteSpace(wParte)) wLista.Add(wParte.Trim());
            }
            return wLista;
        }
    }
}
