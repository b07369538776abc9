using DALDataObject;

namespace DBClases
{
    /// <summary>A row of bases: a formula over accounts.</summary>
    public class DBBase : DBRegistro
    {
        public CStringField Base { get; set; }
        public CStringField Nombre { get; set; }
        public CStringField Formula { get; set; }
        public CStringField Tipo { get; set; }
    }
}
