using DALDataObject;

namespace DBClases
{
    /// <summary>A row of analisis_estad: a statistics analysis and whether it keeps quantities and amounts, and the base whose sign it takes.</summary>
    public class DBAnalisis_Estad : DBRegistro
    {
        public CStringField Analisis { get; set; }
        public CStringField Nombre { get; set; }
        public CStringField Cantidad { get; set; }
        public CStringField ImpMN { get; set; }
        public CStringField ImpTR { get; set; }
        public CStringField Base { get; set; }
    }
}
