using DALDataObject;

namespace DBClases
{
    /// <summary>A payment of a document (mediosdepago). TipoMovDescripcion has no column: the description is looked up by TipoMov.</summary>
    public class DBMediosDePago : DBRegistro
    {
        public CIntField TipoMov { get; set; }
        public CStringField TipoMovDescripcion { get; set; }
        public CStringField Codigo { get; set; }
        public CStringField FormaPago { get; set; }
        public CStringField Banco { get; set; }
        public CStringField NroCheque { get; set; }
        public CStringField Moneda { get; set; }
        public CDoubleField ImpMoneOrig { get; set; }
        public CDoubleField ImportePesos { get; set; }
        public CIntField CantCuotas { get; set; }
        public CDateTimeField PrimeraCuota { get; set; }
        public CDateTimeField Vencimiento { get; set; }
        public CDateTimeField Vencimiento2 { get; set; }
    }
}
