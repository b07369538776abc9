using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using PSIGContracts;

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

        /// <summary>
        /// A date kept as a number, yyyyMMdd when pAnioPrimero, else ddMMyyyy (a leading zero may be
        /// lost), as yyyy-MM-dd text; "" when the number is no date (0 for instance).
        /// </summary>
        public static string FromDateIntToString(int pFecha, bool pAnioPrimero)
        {
            DateTime wFecha;
            string wTexto = pFecha.ToString("D8", CultureInfo.InvariantCulture);
            if (!DateTime.TryParseExact(wTexto, pAnioPrimero ? "yyyyMMdd" : "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out wFecha))
                return string.Empty;
            return wFecha.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>The deposits named in a signed deposit formula such as "D1+D2-D3", signs left out.</summary>
        public static List<ListaDepositos> CrearListaDepositos(string pDepositos)
        {
            List<ListaDepositos> wLista = new List<ListaDepositos>();
            foreach (TerminoClass wTermino in TerminosDeFormula.GetTerminos(pDepositos))
                wLista.Add(new ListaDepositos { Deposito = wTermino.Termino });
            return wLista;
        }

        /// <summary>Each term of a signed formula with its sign as "+" or "-".</summary>
        public static Hashtable EvaluarFuncion(string pFormula)
        {
            Hashtable wTerminos = new Hashtable();
            foreach (TerminoClass wTermino in TerminosDeFormula.GetTerminos(pFormula))
                wTerminos[wTermino.Termino] = wTermino.Signo > 0 ? "+" : "-";
            return wTerminos;
        }

        /// <summary>The ledger code of a contabilidad such as "CT:KG" (the part before ':'), cut to pLargo characters.</summary>
        public static string ContabilidadFromString(string pContabilidad, int pLargo)
        {
            string wContabilidad = (pContabilidad ?? string.Empty).Split(':')[0].Trim();
            return wContabilidad.Length > pLargo ? wContabilidad.Substring(0, pLargo) : wContabilidad;
        }
    }
}
