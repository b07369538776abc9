using DALDataObject;

namespace DBClases
{
    /// <summary>A balance pointer of punteros_cnt or punteros_estad: the key of its rows in sldcnt.</summary>
    public class DBPuntero : DBRegistro
    {
        public CIntField Puntero { get; set; }
    }
}
