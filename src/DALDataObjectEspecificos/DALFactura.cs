using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Globalization;
using ConnectionUtils;
using DALDataObject;
using DBClases;
using UtilQuery;
using Utils;

namespace DALDataObjectEspecificos
{
    /// <summary>
    /// Reads documents (invoices and other transactions) with their lines, payments and links, and
    /// the parameters their totals are worked out with. A document is keyed by date, type and number.
    /// </summary>
    public class DALFactura
    {
        private const string ClaveDocumento = " WHERE fecha = ? AND tipodoc = ? AND numero = ?";

        /// <summary>The header of the document with the key given as text (date as yyyy-MM-dd).</summary>
        public IEnumerable<DBFacturas_Cabezal> GetFactura(string pFecha, string pTipoDoc, string pNumero, ConnectionClass pConnectionClass, string pOrigen, bool pEsLocal)
        {
            return this.LeerFactura(pConnectionClass, pFecha, pTipoDoc, pNumero);
        }

        /// <summary>The headers of the documents whose keys the rows hold.</summary>
        public IEnumerable<DBFacturas_Cabezal> GetFactura(List<DataRow> pFilas, ConnectionClass pConnectionClass, string pOrigen, bool pEsLocal)
        {
            List<DBFacturas_Cabezal> wCabezales = new List<DBFacturas_Cabezal>();
            foreach (DataRow wFila in pFilas)
                wCabezales.AddRange(this.LeerFactura(pConnectionClass, wFila["fecha"], wFila["tipodoc"], wFila["numero"]));
            return wCabezales;
        }

        /// <summary>The headers of the documents whose keys the readers' current rows hold.</summary>
        public IEnumerable<DBFacturas_Cabezal> GetFactura(List<OdbcDataReader> pReaders, ConnectionClass pConnectionClass, string pOrigen, bool pEsLocal)
        {
            List<DBFacturas_Cabezal> wCabezales = new List<DBFacturas_Cabezal>();
            foreach (OdbcDataReader wReader in pReaders)
                wCabezales.AddRange(this.LeerFactura(pConnectionClass, wReader["fecha"], wReader["tipodoc"], wReader["numero"]));
            return wCabezales;
        }

        /// <summary>Reads the parameters of the document type into the cache, under the type as given.</summary>
        public void GetParamDoc(string pTipoDoc, ConnectionClass pConnectionClass, Hashtable pTablaParamDoc, string pEmpresa, bool pEsLocal)
        {
            pTablaParamDoc[pTipoDoc] = UtilDAL.LeerUno<DBParamDoc>(pConnectionClass, "SELECT * FROM paramdoc WHERE tipodoc = ?", pTipoDoc);
        }

        public DBParam_Sistema GetParSys(ConnectionClass pConnectionClass)
        {
            return UtilDAL.LeerUno<DBParam_Sistema>(pConnectionClass, "SELECT * FROM param_sistema");
        }

        public DBParamFac GetParamFac(ConnectionClass pConnectionClass, string pEmpresa, bool pEsLocal)
        {
            return UtilDAL.LeerUno<DBParamFac>(pConnectionClass, "SELECT * FROM paramfac");
        }

        /// <summary>The lines of the document, in order of position, from the line table named.</summary>
        public DBFacturas_Linea[] GetFacturaLineas(string pFecha, string pTipoDoc, string pNumero, string pTabla, ConnectionClass pConnectionClass, string pEmpresa, bool pEsLocal)
        {
            return UtilDAL.Leer<DBFacturas_Linea>(pConnectionClass, "SELECT * FROM " + pTabla + ClaveDocumento + " ORDER BY posicion",
                Fecha(pFecha), pTipoDoc, Numero(pNumero)).ToArray();
        }

        /// <summary>The extra data of the kind given that the line at the position (and with the line code) carries, or null.</summary>
        public string GetMasDatosLineas(string pFecha, string pTipoDoc, string pNumero, string pPosicion, ConnectionClass pConnectionClass, string pEmpresa, string pTipomdlin, bool pEsLocal, int pCodLinea)
        {
            object wDatos = UtilDAL.Comando(pConnectionClass, "SELECT datos FROM masdatoslineas" + ClaveDocumento + " AND posicion = ? AND codlinea = ? AND tipomdlin = ?",
                Fecha(pFecha), pTipoDoc, Numero(pNumero), Numero(pPosicion), pCodLinea, pTipomdlin).ExecuteScalar();
            return wDatos == null || wDatos is DBNull ? null : wDatos.ToString().TrimEnd();
        }

        public DBMediosDePago[] GetMediosDePago(string pFecha, string pTipoDoc, string pNumero, ConnectionClass pConnectionClass, string pEmpresa, bool pEsLocal)
        {
            return UtilDAL.Leer<DBMediosDePago>(pConnectionClass, "SELECT * FROM mediosdepago" + ClaveDocumento,
                Fecha(pFecha), pTipoDoc, Numero(pNumero)).ToArray();
        }

        /// <summary>The documents that the document links to.</summary>
        public DBFacturas_Enlaces[] GetFacturasEnlaces(string pFecha, string pTipoDoc, string pNumero, ConnectionClass pConnectionClass, string pEmpresa, bool pEsLocal)
        {
            return UtilDAL.Leer<DBFacturas_Enlaces>(pConnectionClass, "SELECT * FROM facturas_enlaces" + ClaveDocumento,
                Fecha(pFecha), pTipoDoc, Numero(pNumero)).ToArray();
        }

        /// <summary>The documents that link to the document.</summary>
        public DBEnlaces[] GetEnlaces(string pFecha, string pTipoDoc, string pNumero, ConnectionClass pConnectionClass, string pEmpresa, bool pEsLocal)
        {
            return UtilDAL.Leer<DBEnlaces>(pConnectionClass, "SELECT fecha, tipodoc, numero FROM facturas_enlaces WHERE fechaenlace = ? AND tipodocenlace = ? AND numeroenlace = ?",
                Fecha(pFecha), pTipoDoc, Numero(pNumero)).ToArray();
        }

        /// <summary>The series the document was numbered in; blank when it has none.</summary>
        public string GetSerieFactura(ConnectionClass pConnectionClass, string pTipoDoc, string pNumero, string pFecha)
        {
            object wSerie = UtilDAL.Comando(pConnectionClass, "SELECT serie FROM facturas_cabezal" + ClaveDocumento,
                Fecha(pFecha), pTipoDoc, Numero(pNumero)).ExecuteScalar();
            return wSerie == null || wSerie is DBNull ? string.Empty : wSerie.ToString().TrimEnd();
        }

        private List<DBFacturas_Cabezal> LeerFactura(ConnectionClass pConnectionClass, object pFecha, object pTipoDoc, object pNumero)
        {
            return UtilDAL.Leer<DBFacturas_Cabezal>(pConnectionClass, "SELECT * FROM facturas_cabezal" + ClaveDocumento,
                Fecha(pFecha), Convert.ToString(pTipoDoc).TrimEnd(), Numero(pNumero));
        }

        private static DateTime Fecha(object pFecha)
        {
            return Convert.ToDateTime(pFecha, CultureInfo.InvariantCulture).Date;
        }

        private static int Numero(object pNumero)
        {
            return Convert.ToInt32(pNumero, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The condition on the header table for the key filters given (each a value or a range, as
        /// Util.ParseStrToStrFiltro reads them; dates as yyyy-MM-dd), its values added to the
        /// command: " WHERE ..." or "" for none. The last three options of the callers change nothing.
        /// </summary>
        public string GetWhereCondition(string pTableName, string pFecha, string pTipoDoc, string pNumero, object pOpcion, bool pOpcion2, bool pOpcion3, OdbcCommand pCommand, TipoBD pTipoBD)
        {
            string wCondicion = new UtilQueries().ConcatStrWithAnd(
                Util.ParseStrToStrFiltro(pFecha, pTableName, "fecha", typeof(DateTime), pCommand, pTipoBD),
                Util.ParseStrToStrFiltro(pTipoDoc, pTableName, "tipodoc", typeof(string), pCommand, pTipoBD),
                Util.ParseStrToStrFiltro(pNumero, pTableName, "numero", typeof(int), pCommand, pTipoBD));
            return wCondicion.Length == 0 ? string.Empty : " WHERE " + wCondicion;
        }

        /// <summary>The query of the headers that match the key filters given, in key order; its values are added to the command.</summary>
        public string GetQueryCabezalFactura(string pFecha, string pTipoDoc, string pNumero, ConnectionClass pConnectionClass, OdbcCommand pCommand, string pEmpresa, bool pEsLocal)
        {
            return "SELECT * FROM facturas_cabezal" + this.GetWhereCondition("facturas_cabezal", pFecha, pTipoDoc, pNumero, null, false, false, pCommand, pConnectionClass.TipoBaseDatos) +
                " order by facturas_cabezal.fecha, facturas_cabezal.tipodoc, facturas_cabezal.numero";
        }

        /// <summary>The headers that the query reads with the command's values.</summary>
        public List<DBFacturas_Cabezal> ExecuteQueryFacturas(string pQuery, ConnectionClass pConnectionClass, OdbcCommand pCommand, string pEmpresa, bool pEsLocal)
        {
            List<DBFacturas_Cabezal> wCabezales = new List<DBFacturas_Cabezal>();
            pCommand.CommandText = pQuery;
            pCommand.Connection = pConnectionClass.OdbcConn;
            using (OdbcDataReader wDR = pCommand.ExecuteReader())
            {
                while (wDR.Read())
                {
                    DBFacturas_Cabezal wCabezal = new DBFacturas_Cabezal();
                    wCabezal.Cargar(wDR);
                    wCabezales.Add(wCabezal);
                }
            }
            return wCabezales;
        }
    }
}
