using DALDataObject;

namespace DBClases
{
    /// <summary>The row of paramfac: the billing parameters.</summary>
    public class DBParamFac : DBRegistro
    {
        public CStringField litimpadic { get; set; }
    }
}
