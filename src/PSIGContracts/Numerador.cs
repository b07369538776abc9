/*
 * Holds a numbering sequence's description and kind, plus the last number reached in each store as
 * a list of store and number pairs.
 */
using System.Collections.Generic;

namespace PSIGContracts
{
    /// <summary>A numbering sequence with its last number per store.</summary>
    public class ResponseNumerador
    {
        public string Numerador { get; set; }
        public string Descripcion { get; set; }
        public short TipoNumeracion { get; set; }
        public List<LocalNumero> Locales { get; set; }
    }

    public class LocalNumero
    {
        public string Local { get; set; }
        public int Numero { get; set; }
    }
}
