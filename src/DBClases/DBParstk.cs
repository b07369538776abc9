using DALDataObject;

namespace DBClases
{
    /// <summary>The stock parameters: the date of the last stock cost calculation.</summary>
    public class DBParstk : DBRegistro
    {
        public CDateTimeField Fulcpstk { get; set; }
    }
}
