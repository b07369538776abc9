using DALDataObject;

namespace DBClases
{
    /// <summary>A row of grupos_economicos: a code in an economic group.</summary>
    public class DBGrupo_Economico : DBRegistro
    {
        public CStringField Grupo { get; set; }
        public CStringField Codigo { get; set; }
    }
}
