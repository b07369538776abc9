using DALDataObject;

namespace DBClases
{
    /// <summary>A row of paramdoc: the parameters of a document type.</summary>
    public class DBParamDoc : DBRegistro
    {
        public CStringField TipoDoc { get; set; }
        public CStringField DescPD { get; set; }
    }
}
