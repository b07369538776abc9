using System.Data.Odbc;
using DALDataObject;

namespace ConnectionUtils
{
    /// <summary>
    /// The caller's open ODBC connection to a company database, with the kind of database behind it.
    /// </summary>
    public class ConnectionClass
    {
        public ConnectionClass()
        {
        }

        public ConnectionClass(OdbcConnection pOdbcConn, TipoBD pTipoBaseDatos)
        {
            this.OdbcConn = pOdbcConn;
            this.TipoBaseDatos = pTipoBaseDatos;
        }

        public OdbcConnection OdbcConn { get; set; }
        public TipoBD TipoBaseDatos { get; set; }
    }
}
