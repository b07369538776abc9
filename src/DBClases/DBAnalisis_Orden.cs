using DALDataObject;

namespace DBClases
{
    /// <summary>A row of analisis_orden: the parameter types (e.g. AR for article) of an order of a statistics analysis.</summary>
    public class DBAnalisis_Orden : DBRegistro
    {
        public CStringField Tipo1 { get; set; }
        public CStringField Tipo2 { get; set; }
        public CStringField Tipo3 { get; set; }
        public CStringField Tipo4 { get; set; }
    }
}
