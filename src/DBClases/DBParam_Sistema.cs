using DALDataObject;

namespace DBClases
{
    /// <summary>The row of param_sistema: the company's name and system currency.</summary>
    public class DBParam_Sistema : DBRegistro
    {
        public CStringField Cliente { get; set; }
        public CStringField Monesis { get; set; }
    }
}
