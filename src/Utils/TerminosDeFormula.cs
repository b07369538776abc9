using System.Collections.Generic;

namespace Utils
{
    /// <summary>One term of a signed formula: its text without the sign, and the sign (1 or -1).</summary>
    public class TerminoClass
    {
        public string Termino { get; set; }
        public short Signo { get; set; }
    }

    /// <summary>
    /// Splits signed formulas such as "DISP-RES+TRAN" into their terms.
    /// </summary>
    public static class TerminosDeFormula
    {
        public static bool CharEsSigno(char pCaracter)
        {
            return pCaracter == '+' || pCaracter == '-';
        }

        /// <summary>
        /// The formula's terms in order, trimmed, each with the sign written before it (an unsigned
        /// first term is +1); empty for an empty or null formula.
        /// </summary>
        public static List<TerminoClass> GetTerminos(string pFormula)
        {
            List<TerminoClass> wTerminos = new List<TerminoClass>();
            short wSigno = 1;
            string wTermino = string.Empty;
            foreach (char wCaracter in (pFormula ?? string.Empty) + "+")
            {
                if (!CharEsSigno(wCaracter))
                {
                    wTermino += wCaracter;
                    continue;
                }
                if (wTermino.Trim().Length > 0)
                    wTerminos.Add(new TerminoClass { Termino = wTermino.Trim(), Signo = wSigno });
                wSigno = (short)(wCaracter == '-' ? -1 : 1);
                wTermino = string.Empty;
            }
            return wTerminos;
        }
    }
}
