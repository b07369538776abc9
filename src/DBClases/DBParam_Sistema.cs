using DALDataObject;

namespace DBClases
{
    /// <summary>The system parameters of the company (param_sistema).</summary>
    public class DBParam_Sistema : DBRegistro
    {
        public CStringField Version { get; set; }
        public CStringField Cliente { get; set; }
        public CStringField Monesis { get; set; }
    }
}
