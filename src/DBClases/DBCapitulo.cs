using DALDataObject;

namespace DBClases
{
    /// <summary>A row of capitulos: a chapter (an account's first character) and the sign of its balances.</summary>
    public class DBCapitulo : DBRegistro
    {
        public CStringField Capitulo { get; set; }
        public CShortField Signo { get; set; }
    }
}
