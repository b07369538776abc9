using DALDataObject;

namespace DBClases
{
    /// <summary>A row of cuentas_auxiliares: an auxiliary account type.</summary>
    public class DBCuentas_Auxiliares : DBRegistro
    {
        public CStringField Tipo { get; set; }
        public CStringField Nombre { get; set; }
        public CStringField Abreviacion { get; set; }
    }
}
