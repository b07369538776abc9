using DALDataObject;

namespace DBClases
{
    /// <summary>A row of lista_precios: a price list.</summary>
    public class DBLista_Precios : DBRegistro
    {
        public CStringField Lista { get; set; }
        public CStringField Nombre { get; set; }
        public CStringField Moneda { get; set; }
    }
}
