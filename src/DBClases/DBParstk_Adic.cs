using DALDataObject;

namespace DBClases
{
    /// <summary>A row of parstk_adic: the label of one additional link of the articles.</summary>
    public class DBParstk_Adic : DBRegistro
    {
        public CStringField LiteAdic { get; set; }
    }
}
