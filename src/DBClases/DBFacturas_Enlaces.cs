using DALDataObject;

namespace DBClases
{
    /// <summary>A document that a document links to (facturas_enlaces).</summary>
    public class DBFacturas_Enlaces : DBRegistro
    {
        public CDateTimeField FechaEnlace { get; set; }
        public CStringField TipoDocEnlace { get; set; }
        public CIntField NumeroEnlace { get; set; }
    }
}
