using DALDataObject;

namespace DBClases
{
    /// <summary>A row of codigos_cfg: the label of one codified attribute of the codes.</summary>
    public class DBCodigos_Cfg : DBRegistro
    {
        public CStringField Texto { get; set; }
    }
}
