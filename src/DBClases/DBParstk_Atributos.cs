using DALDataObject;

namespace DBClases
{
    /// <summary>A row of parstk_atributos: the label of one codified attribute of the articles.</summary>
    public class DBParstk_Atributos : DBRegistro
    {
        public CStringField LiteAtrib { get; set; }
    }
}
