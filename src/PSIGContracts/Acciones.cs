using System;

namespace PSIGContracts
{
    /// <summary>A variable handed to or returned by an automatic action; Tipo is S, F or N.</summary>
    public class Variable
    {
        public string Nombre { get; set; }
        public string Tipo { get; set; }
        public string Valor { get; set; }
    }

    /// <summary>A file read for the caller: its bytes, its extension and its name.</summary>
    public class Media
    {
        public byte[] Archivo { get; set; }
        public string Tipo { get; set; }
        public string Nombre { get; set; }
    }

    /// <summary>The key of a document.</summary>
    public class Transaccion
    {
        public DateTime Fecha { get; set; }
        public string TipoDoc { get; set; }
        public string Numero { get; set; }
    }

    /// <summary>The key of a ledger entry.</summary>
    public class Asiento
    {
        public DateTime Fecha { get; set; }
        public string Lote { get; set; }
        public double Numero { get; set; }
    }
}
