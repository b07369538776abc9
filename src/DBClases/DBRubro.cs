using DALDataObject;

namespace DBClases
{
    /// <summary>A row of plan_de_cuentas: an account of the chart of accounts; Tipo is its auxiliary account type.</summary>
    public class DBRubro : DBRegistro
    {
        public CStringField Rubro { get; set; }
        public CStringField Nombre { get; set; }
        public CStringField Moneda { get; set; }
        public CStringField Apertura { get; set; }
        public CStringField Tipo { get; set; }
        public CStringField TieneFechaValor { get; set; }
    }
}
