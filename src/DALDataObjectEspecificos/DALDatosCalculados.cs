/*
 * Counts the service tickets of each customer and adds up their minutes in one grouped SQL query.
 * Rango and Lista add the WHERE conditions and their ? values in the same order. Customers that
 * fail the permission check are dropped while the rows are read.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;
using ConnectionUtils;
using DALDataObject;
using PSIGContracts;

namespace DALDataObjectEspecificos
{
    /// <summary>Figures worked out from the company's rows.</summary>
    public class DALDatosCalculados
    {
        /// <summary>
        /// The service tickets (boletas) in the ranges, by customer: how many and their hours, each
        /// ticket counting at least pMinutosMinimos minutes. Only unbilled tickets with
        /// pSoloPendientes; an empty list of billing types or contracts filters nothing. Customers
        /// whose tickets the user may not see are left out.
        /// </summary>
        public List<BoletasCliente> GetBoletasClientes(RangoString pClientes, RangoString pTecnicos, RangoDateTime pFechas, RangoDouble pBoletas, bool pSoloPendientes, List<string> pFacturaciones, List<string> pContratos, int pMinutosMinimos, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            List<string> wCondiciones = new List<string>();
            // These two values bind to the two ? in the CASE of the SELECT. Those markers come
            // before any WHERE marker, and ODBC binds by position, so these values must stay
            // first.
            List<object> wValores = new List<object> { pMinutosMinimos, pMinutosMinimos };
            // A null range object, or a bound that is null or "", adds no condition for that side.
            Rango(wCondiciones, wValores, "cliente", pClientes == null ? null : pClientes.Desde, pClientes == null ? null : pClientes.Hasta);
            Rango(wCondiciones, wValores, "tecnico", pTecnicos == null ? null : pTecnicos.Desde, pTecnicos == null ? null : pTecnicos.Hasta);
            Rango(wCondiciones, wValores, "fecha", pFechas == null ? null : pFechas.Desde, pFechas == null ? null : pFechas.Hasta);
            Rango(wCondiciones, wValores, "boleta", pBoletas == null ? null : pBoletas.Desde, pBoletas == null ? null : pBoletas.Hasta);
            // A literal with no bound value, so it does not shift the markers.
            if (pSoloPendientes) wCondiciones.Add("facturada = 'N'");
            Lista(wCondiciones, wValores, "facturacion", pFacturaciones);
            Lista(wCondiciones, wValores, "contrato", pContratos);

            string wSql = "SELECT cliente, count(*), sum(CASE WHEN minutos < ? THEN ? ELSE minutos END) FROM boletas" +
                (wCondiciones.Count > 0 ? " WHERE " + string.Join(" AND ", wCondiciones) : "") +
                " GROUP BY cliente ORDER BY cliente";

            List<BoletasCliente> wLista = new List<BoletasCliente>();
            ComponenteValidacion wValidacion = ComponenteValidacion.GetInstance(pConnectionClass.TipoBaseDatos);
            using (OdbcDataReader wDR = UtilDAL.Comando(pConnectionClass, wSql, wValores.ToArray()).ExecuteReader())
            {
                while (wDR.Read())
                {
                    // Trailing blanks are trimmed, so the permission check and the result both get
                    // the bare customer code.
                    string wCliente = wDR.GetString(0).TrimEnd();
                    // The check runs after grouping, so a customer that is refused drops out as a
                    // whole row.
                    if (!wValidacion.ValidarPermisoDato(pDatosLlamada, "BOLETAS", "Consulta", wCliente, pConnectionClass.TipoBaseDatos, pConnectionClass.ConnectionStringSistemaSeven, pConnectionClass.ContextoSevenSistema))
                        continue;
                    wLista.Add(new BoletasCliente { Cliente = wCliente, Boletas = Convert.ToInt32(wDR.GetValue(1)), Horas = Convert.ToDouble(wDR.GetValue(2)) / 60 });
                }
            }
            return wLista;
        }

        private static void Rango(List<string> pCondiciones, List<object> pValores, string pColumna, object pDesde, object pHasta)
        {
            // "".Equals is true only for an empty string; a date or number bound, including 0,
            // always adds a condition.
            if (pDesde != null && !"".Equals(pDesde))
            {
                pCondiciones.Add(pColumna + " >= ?");
                pValores.Add(pDesde);
            }
            if (pHasta != null && !"".Equals(pHasta))
            {
                pCondiciones.Add(pColumna + " <= ?");
                pValores.Add(pHasta);
            }
        }

        private static void Lista(List<string> pCondiciones, List<object> pValores, string pColumna, List<string> pLista)
        {
            if (pLista == null || pLista.Count == 0) return;
            // Example: three contracts give "contrato IN (?, ?, ?)", and the three values are
            // appended in list order.
            pCondiciones.Add(pColumna + " IN (" + string.Join(", ", Enumerable.Repeat("?", pLista.Count)) + ")");
            pValores.AddRange(pLista);
        }
    }
}
