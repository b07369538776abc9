using DALDataObject;

namespace DBClases
{
    /// <summary>A row of familias: an article family.</summary>
    public class DBFamilia : DBRegistro
    {
        public CStringField Familia { get; set; }
        public CStringField Nombre { get; set; }
        public CStringField Unidad { get; set; }
    }
}
