using ConnectionUtils;
using DALDataObject;
using DBClases;

namespace DALDataObjectEspecificos
{
    /// <summary>
    /// Reads the billing tables of the company.
    /// </summary>
    public class DALFactura
    {
        public DALFactura()
        {
        }

        /// <summary>The billing parameters (the paramfac row).</summary>
        public DBParamFac GetParamFac(ConnectionClass pConnectionClass, string pEmpresa, bool pEsLocal)
        {
            return UtilDAL.LeerUno<DBParamFac>(pConnectionClass, "SELECT * FROM paramfac");
        }
    }
}
