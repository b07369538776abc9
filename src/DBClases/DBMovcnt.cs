using DALDataObject;

namespace DBClases
{
    /// <summary>A journal line of movcnt: its entry, account, code, the document it is imputed to, D or C and the amounts.</summary>
    public class DBMovcnt : DBRegistro
    {
        public CDateTimeField Fecha { get; set; }
        public CStringField Rubro { get; set; }
        public CStringField Codigo { get; set; }
        public CDoubleField Documento { get; set; }
        public CStringField DbCr { get; set; }
        public CDoubleField ImpMN { get; set; }
        public CDoubleField ImpME { get; set; }
        public CDoubleField ImpTR { get; set; }
        public CDateTimeField FacFecha { get; set; }
        public CIntField FacNum { get; set; }
        public CStringField FacTipoDoc { get; set; }
    }
}
