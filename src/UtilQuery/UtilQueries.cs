using System.Collections.Generic;

namespace UtilQuery
{
    /// <summary>
    /// Builds WHERE conditions with their values written into the SQL text.
    /// </summary>
    public class UtilQueries
    {
        /// <summary>
        /// "alias.name = value" for each parameter given, joined with AND; "" for none. A text
        /// parameter with no text is not a condition. The callers that pass pOpcion pass false; it
        /// changes nothing.
        /// </summary>
        public string ConcatParameterWithAnd(string pAlias, ParamValue pParam1, ParamValue pParam2 = null, bool pOpcion = false)
        {
            List<string> wCondiciones = new List<string>();
            foreach (ParamValue wParam in new ParamValue[] { pParam1, pParam2 })
            {
                if (wParam != null && !(wParam.Tipo == typeof(string) && string.IsNullOrEmpty(wParam.StrValue)))
                    wCondiciones.Add(pAlias + "." + wParam.Name + " = " + this.Literal(wParam));
            }
            return string.Join(" AND ", wCondiciones);
        }

        /// <summary>Joins the non-blank parts with AND.</summary>
        public string ConcatStrWithAnd(params string[] pPartes)
        {
            List<string> wPartes = new List<string>();
            foreach (string wParte in pPartes)
            {
                if (!string.IsNullOrWhiteSpace(wParte)) wPartes.Add(wParte);
            }
            return string.Join(" AND ", wPartes);
        }

        private string Literal(ParamValue pParam)
        {
            string wTexto = pParam.StrValue ?? string.Empty;
            if (pParam.Tipo == typeof(string))
                return "'" + wTexto.Replace("'", "''") + "'";
            return wTexto;
        }

        /// <summary>
        /// "alias.name &gt;= from AND alias.name &lt;= to" for the ends given; "" for none. An end is
        /// missing when null or, for a text end, with no text. Each end is written on its own, so a
        /// "?" end writes one marker even when both ends are equal.
        /// </summary>
        public string ConcatDesdeHastaWithAnd(string pAlias, ParamValue pDesde, ParamValue pHasta)
        {
            List<string> wCondiciones = new List<string>();
            if (pDesde != null && !(pDesde.Tipo == typeof(string) && string.IsNullOrEmpty(pDesde.StrValue)))
                wCondiciones.Add(pAlias + "." + pDesde.Name + " >= " + this.Literal(pDesde));
            if (pHasta != null && !(pHasta.Tipo == typeof(string) && string.IsNullOrEmpty(pHasta.StrValue)))
                wCondiciones.Add(pAlias + "." + pHasta.Name + " <= " + this.Literal(pHasta));
            return string.Join(" AND ", wCondiciones);
        }

        /// <summary>Joins the non-blank parts with OR.</summary>
        public string ConcatStrWithOR(params string[] pPartes)
        {
            List<string> wPartes = new List<string>();
            foreach (string wParte in pPartes)
            {
                if (!string.IsNullOrWhiteSpace(wParte)) wPartes.Add(wParte);
            }
            return string.Join(" OR ", wPartes);
        }
    }
}
