using System.Data.Odbc;
using DALDataObject;

namespace ConnectionUtils
{
    /// <summary>
    /// The caller's open ODBC connection to a company database, with the kind of database behind it
    /// and the system database of the sign-in and permission service.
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

        /// <summary>The system database that the sign-in and permission service answers from.</summary>
        public string ConnectionStringSistemaSeven { get; set; }
        public SevenDatos.SevenAuthEntities ContextoSevenSistema { get; set; }
    }
}
