using DALDataObject;

namespace DBClases
{
    /// <summary>The stock parameters: the date of the last stock cost calculation.</summary>
    public class DBParstk : DBRegistro
    {
        public CDateTimeField Fulcpstk { get; set; }
    }

    /// <summary>One stock balance row read by DALStock.</summary>
    public class DBSaldoStock : DBRegistro
    {
        public CStringField Articulo { get; set; }
        public CStringField Deposito { get; set; }
        public CStringField Partida { get; set; }
        public CDecimalField Saldo { get; set; }
        public CDateTimeField Fechaultmov { get; set; }
        public CStringField Descripcionpartida { get; set; }
        public CDateTimeField Vtopartida { get; set; }
    }
}
