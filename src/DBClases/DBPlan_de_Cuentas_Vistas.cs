using DALDataObject;

namespace DBClases
{
    /// <summary>A row of plan_de_cuentas_vistas: an account in a view of the chart of accounts.</summary>
    public class DBPlan_de_Cuentas_Vistas : DBRegistro
    {
        public CStringField Vista { get; set; }
        public CStringField NombreVista { get; set; }
        public CStringField Rubro { get; set; }
        public CStringField Nombre { get; set; }
    }
}
