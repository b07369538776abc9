using System.Collections.Generic;

namespace PSIGContracts
{
    /// <summary>
    /// What paging an entity rests on: its table, the key columns that order its rows and all its
    /// columns.
    /// </summary>
    public class PagingEntity
    {
        public EntidadPaginar Entidad { get; set; }
        public string Tabla { get; set; }
        public List<string> Claves { get; set; }
        public List<string> Campos { get; set; }
    }

    /// <summary>A column's name and value: a value to filter by, a key to page from or a value read.</summary>
    public class DbField
    {
        public string Nombre { get; set; }
        public object Valor { get; set; }
    }

    /// <summary>The rows of one page, each as its columns in order.</summary>
    public class PagingResult
    {
        public List<List<DbField>> Registros { get; set; }
    }
}
