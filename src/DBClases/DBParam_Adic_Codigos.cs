using DALDataObject;

namespace DBClases
{
    /// <summary>A row of param_adic_codigos: the label of one additional link of the codes.</summary>
    public class DBParam_Adic_Codigos : DBRegistro
    {
        public CStringField litadicional { get; set; }
    }
}
