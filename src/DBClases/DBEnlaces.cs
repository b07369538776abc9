using DALDataObject;

namespace DBClases
{
    /// <summary>A document that links to a given document (the other side of facturas_enlaces).</summary>
    public class DBEnlaces : DBRegistro
    {
        public CDateTimeField Fecha { get; set; }
        public CStringField TipoDoc { get; set; }
        public CIntField Numero { get; set; }
    }
}
