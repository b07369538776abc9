using System;
using System.Collections.Generic;
using System.Linq;
using ConnectionUtils;
using DALDataObject;
using DBClases;
using PSIGContracts;

namespace DALDataObjectEspecificos
{
    /// <summary>
    /// Reads the documents (open items) of the journal lines (movcnt): a line is imputed to the
    /// document in its documento column, 0 for none (a payment on account).
    /// </summary>
    public class DALDocumentos
    {
        /// <summary>
        /// The documents of the account and code (or the codes of the group; every code for "") up to
        /// pFecha, each with its first date and its balance (credits minus debits, times pSigno).
        /// Cancelled ones (balance 0 in the account's currency with pSoloMonedaRubro, else in every
        /// currency) only with pMostrarCancelados.
        /// </summary>
        public List<Inventario> GetInventario(string pRubro, short pSigno, string pCodigo, bool pEsGrupo, DateTime pFecha, bool pMostrarCancelados, bool pSoloMonedaRubro, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            List<object> wValores = new List<object> { pRubro, pFecha.Date };
            string wSql = "SELECT rubro, codigo, documento, MIN(fecha) AS fecha, SUM(CASE WHEN dbcr = 'C' THEN impmn ELSE -impmn END) AS impmn,"
                + " SUM(CASE WHEN dbcr = 'C' THEN impme ELSE -impme END) AS impme, SUM(CASE WHEN dbcr = 'C' THEN imptr ELSE -imptr END) AS imptr"
                + " FROM movcnt WHERE rubro = ? AND fecha <= ? AND documento <> 0" + DALSaldosContables.FiltroCodigo(pCodigo, pEsGrupo, wValores)
                + " GROUP BY rubro, codigo, documento";
            if (!pMostrarCancelados)
                wSql += pSoloMonedaRubro ? " HAVING SUM(CASE WHEN dbcr = 'C' THEN impme ELSE -impme END) <> 0"
                    : " HAVING SUM(CASE WHEN dbcr = 'C' THEN impmn ELSE -impmn END) <> 0 OR SUM(CASE WHEN dbcr = 'C' THEN impme ELSE -impme END) <> 0 OR SUM(CASE WHEN dbcr = 'C' THEN imptr ELSE -imptr END) <> 0";
            return UtilDAL.Leer<DBMovcnt>(pConnectionClass, wSql + " ORDER BY codigo, documento", wValores.ToArray())
                .Select(m => new Inventario { Rubro = m.Rubro.Value, Codigo = m.Codigo.Value, Documento = (long)m.Documento.Value, Fecha = m.Fecha.Value, Saldo = Utils.Util.OperarImportes(Importe(m), pSigno, "*") }).ToList();
        }

        /// <summary>
        /// The payments of the account and code up to pFecha imputed to the document (the lines of
        /// other transactions than the document itself) and those on account (documento 0).
        /// </summary>
        public List<Pago> GetPagosAsignados_ACuentas(string pRubro, string pCodigo, long pDocumento, DateTime pFecha, ConnectionClass pConnectionClass)
        {
            return UtilDAL.Leer<DBMovcnt>(pConnectionClass,
                "SELECT facfecha, factipodoc, facnum, documento, impmn, impme, imptr FROM movcnt WHERE rubro = ? AND codigo = ? AND fecha <= ?"
                + " AND ((documento = ? AND COALESCE(facnum, 0) <> documento) OR documento = 0) ORDER BY fecha, lote, asiento, linea",
                pRubro, pCodigo, pFecha.Date, pDocumento)
                .Select(m => new Pago
                {
                    Transaccion = new Transaccion { Fecha = m.FacFecha.Value, TipoDoc = m.FacTipoDoc.Value, Numero = m.FacNum.StrValue },
                    Documento = (long)m.Documento.Value,
                    Importe = Importe(m)
                }).ToList();
        }

        /// <summary>The accounts (of pRubros) and codes where the document is imputed.</summary>
        public List<RubroCodigo> GetRubrosCodigosDocumentos(List<string> pRubros, long pDocumento, ConnectionClass pConnectionClass)
        {
            List<object> wValores = new List<object> { pDocumento };
            wValores.AddRange(pRubros);
            return UtilDAL.Leer<DBMovcnt>(pConnectionClass,
                "SELECT DISTINCT rubro, codigo FROM movcnt WHERE documento = ? AND rubro IN (" + DALSaldosContables.Marcas(pRubros.Count) + ") ORDER BY rubro, codigo", wValores.ToArray())
                .Select(m => new RubroCodigo { Rubro = m.Rubro.Value, Codigo = m.Codigo.Value }).ToList();
        }

        /// <summary>The accounts where the code has the document imputed.</summary>
        public List<string> GetRubroDocumentos(string pCodigo, long pDocumento, ConnectionClass pConnectionClass)
        {
            return UtilDAL.Leer<DBMovcnt>(pConnectionClass, "SELECT DISTINCT rubro FROM movcnt WHERE codigo = ? AND documento = ? ORDER BY rubro", pCodigo, pDocumento)
                .Select(m => m.Rubro.Value).ToList();
        }

        private static Importes Importe(DBMovcnt pFila)
        {
            return new Importes { ImporteMN = pFila.ImpMN.Value, ImporteMR = pFila.ImpME.Value, ImporteTR = pFila.ImpTR.Value };
        }
    }
}
