using System;
using System.Collections.Generic;
using System.Data.Odbc;
using ConnectionUtils;
using DBClases;

namespace DALDataObject
{
    /// <summary>
    /// What the DAL classes share: a command on the caller's connection with its values bound to
    /// the ? markers in order, and the rows it reads as row classes.
    /// </summary>
    public class UtilDAL
    {
        public static OdbcCommand Comando(ConnectionClass pConnectionClass, string pSql, params object[] pValores)
        {
            OdbcCommand wCmd = new OdbcCommand(pSql, pConnectionClass.OdbcConn);
            foreach (object wValor in pValores)
                wCmd.Parameters.AddWithValue("?", wValor ?? DBNull.Value);
            return wCmd;
        }

        public static List<T> Leer<T>(ConnectionClass pConnectionClass, string pSql, params object[] pValores) where T : DBRegistro, new()
        {
            List<T> wFilas = new List<T>();
            using (OdbcDataReader wDR = Comando(pConnectionClass, pSql, pValores).ExecuteReader())
            {
                while (wDR.Read())
                {
                    T wFila = new T();
                    wFila.Cargar(wDR);
                    wFilas.Add(wFila);
                }
            }
            return wFilas;
        }

        /// <summary>The first row read, or null when there is none.</summary>
        public static T LeerUno<T>(ConnectionClass pConnectionClass, string pSql, params object[] pValores) where T : DBRegistro, new()
        {
            List<T> wFilas = Leer<T>(pConnectionClass, pSql, pValores);
            return wFilas.Count > 0 ? wFilas[0] : null;
        }

        /// <summary>A stored S/N flag as a bool: true only for "S" (any case, blanks ignored).</summary>
        public bool FromStringToBool(string pValor)
        {
            return pValor != null && pValor.Trim().ToUpperInvariant() == "S";
        }
    }
}
