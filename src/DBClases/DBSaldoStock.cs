/*
 * Maps one stock balance row to fields by lower-cased column name through DBRegistro. Saldo is a
 * decimal field, unlike the double amounts of the other rows.
 */
using DALDataObject;

namespace DBClases
{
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
