using DALDataObject;

namespace DBClases
{
    /// <summary>The row of param_control: the last update and the first day of a fiscal year.</summary>
    public class DBParam_Control : DBRegistro
    {
        public CDateTimeField UltimaAct { get; set; }
        public CDateTimeField IniEjer { get; set; }
    }
}
