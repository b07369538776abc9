using System;
using System.Collections;
using System.Collections.Generic;
using DALDataObject;
using DALDataObjectEspecificos;
using DBClases;
using Utils;

namespace ConnectionUtils
{
    /// <summary>
    /// The process cache of parameter rows that the business classes read again and again, kept
    /// per company (the company's name in its connection string) until the company's buffer is
    /// cleared. One cache for local calls and one for the others.
    /// </summary>
    public class BufferPSIG
    {
        private static readonly Dictionary<bool, BufferPSIG> Instancias = new Dictionary<bool, BufferPSIG>();

        private readonly Dictionary<string, object> mDatos = new Dictionary<string, object>();

        public static BufferPSIG Instance(bool pEsLocal, bool pCrear = true)
        {
            lock (Instancias)
            {
                if (!Instancias.ContainsKey(pEsLocal)) Instancias[pEsLocal] = new BufferPSIG();
                return Instancias[pEsLocal];
            }
        }

        /// <summary>Forgets every row kept for the company.</summary>
        public void BorrarBuffer(string pEmpresa)
        {
            lock (this.mDatos)
            {
                foreach (string wClave in new List<string>(this.mDatos.Keys))
                {
                    if (wClave.StartsWith(pEmpresa + "|")) this.mDatos.Remove(wClave);
                }
            }
        }

        /// <summary>How many rows are kept, for every company.</summary>
        public long GetBufferSize()
        {
            long wFilas = 0;
            lock (this.mDatos)
            {
                foreach (object wDato in this.mDatos.Values) wFilas += wDato is ICollection ? ((ICollection)wDato).Count : 1;
            }
            return wFilas;
        }

        /// <summary>The company's kept value under the key, read with pLeer the first time.</summary>
        private T Obtener<T>(ConnectionClass pConnectionClass, string pEmpresa, string pClave, Func<T> pLeer)
        {
            string wClave = Util.GetDNSFromConnectionString(pConnectionClass.OdbcConn.ConnectionString, pConnectionClass.TipoBaseDatos, pEmpresa) + "|" + pClave;
            lock (this.mDatos)
            {
                object wDato;
                if (!this.mDatos.TryGetValue(wClave, out wDato))
                {
                    wDato = pLeer();
                    this.mDatos[wClave] = wDato;
                }
                return (T)wDato;
            }
        }

        /// <summary>The company's system parameters (param_sistema), read once.</summary>
        public DBParam_Sistema GetParamSys(ConnectionClass pConnectionClass, string pEmpresa)
        {
            return this.Obtener(pConnectionClass, pEmpresa, "param_sistema", () => new DALFactura().GetParSys(pConnectionClass));
        }

        /// <summary>The company's stock parameters row (parstk).</summary>
        public List<DBParstk> GetParStk(ConnectionClass pConnectionClass)
        {
            return this.Obtener(pConnectionClass, string.Empty, "parstk", () => UtilDAL.Leer<DBParstk>(pConnectionClass, "SELECT fulcpstk FROM parstk"));
        }

        /// <summary>The company's chart of accounts: the account pRubro, or every account for "".</summary>
        public List<DBRubro> GetPlan_de_Cuenta(string pRubro, ConnectionClass pConnectionClass, string pEmpresa)
        {
            return this.Obtener(pConnectionClass, pEmpresa, "plan_de_cuentas|" + pRubro, () => string.IsNullOrEmpty(pRubro)
                ? UtilDAL.Leer<DBRubro>(pConnectionClass, "SELECT * FROM plan_de_cuentas ORDER BY rubro")
                : UtilDAL.Leer<DBRubro>(pConnectionClass, "SELECT * FROM plan_de_cuentas WHERE rubro = ?", pRubro));
        }
    }
}
