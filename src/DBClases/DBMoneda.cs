using DALDataObject;

namespace DBClases
{
    /// <summary>A row of monedas: a currency, its rounding and its code for exchange rates.</summary>
    public class DBMoneda : DBRegistro
    {
        public CStringField Moneda { get; set; }
        public CStringField Nombre { get; set; }
        public CDoubleField Redondeo { get; set; }
        public CStringField TipoCambio { get; set; }
    }
}
