using System;

namespace PSIGContracts
{
    /// <summary>An open item: a document of an account and code with its balance at a date.</summary>
    public class Inventario
    {
        public string Rubro { get; set; }
        public string Codigo { get; set; }
        public long Documento { get; set; }
        public DateTime Fecha { get; set; }
        public Importes Saldo { get; set; }
    }

    /// <summary>A payment imputed to a document (Documento 0: a payment on account).</summary>
    public class Pago
    {
        public Transaccion Transaccion { get; set; }
        public long Documento { get; set; }
        public Importes Importe { get; set; }
    }

    /// <summary>An account and code where a document is imputed.</summary>
    public class RubroCodigo
    {
        public string Rubro { get; set; }
        public string Codigo { get; set; }
    }
}
