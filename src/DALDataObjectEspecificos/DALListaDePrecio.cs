using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Odbc;
using ConnectionUtils;
using DALDataObject;
using PSIGContracts;

namespace DALDataObjectEspecificos
{
    /// <summary>
    /// Prices of the articles: in the price lists (lista_precios: the current price and the previous
    /// one, with their dates), from the suppliers (articulos_proveedor), the exchange rates and the
    /// articles' units. Each method that answers for an article or a list first asks whether the
    /// caller's user may see it, and returns nothing with the refused object (ARTICULO, LISPRE or
    /// CODIGO for the supplier) and false in pPermiso.
    /// </summary>
    public class DALListaDePrecio
    {
        private TipoBD mTipoBD;

        public DALListaDePrecio(TipoBD pTipoBD)
        {
            this.mTipoBD = pTipoBD;
        }

        /// <summary>
        /// One row per article in the list: articulo, moneda, unidad, precioactual, precioant, and
        /// precio and fecha of the current price, or of the previous one with pPrecioAnterior.
        /// </summary>
        public List<Hashtable> ObtenerPrecioListaArticulo(List<string> pArticulos, string pListaPrecio, bool pPrecioAnterior, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, out Tuple<string, bool> pPermiso)
        {
            List<Hashtable> wFilas = new List<Hashtable>();
            foreach (string wArticulo in pArticulos)
            {
                if (!Permitido(wArticulo, "LISPRE", pListaPrecio, pConnectionClass, pDatosLlamada, out pPermiso)) return new List<Hashtable>();
                wFilas.AddRange(Filas(pConnectionClass, "SELECT articulo, moneda, unidad, precio AS precioactual, precioant, " +
                    (pPrecioAnterior ? "precioant AS precio, fechaant AS fecha" : "precio, fecha") + " FROM lista_precios WHERE lista = ? AND articulo = ?", pListaPrecio, wArticulo));
            }
            pPermiso = new Tuple<string, bool>("ARTICULO", true);
            return wFilas;
        }

        /// <summary>The currency's latest exchange rate up to today; 0 when none is loaded.</summary>
        public double ObtenerTipoCambio(string pMoneda, ConnectionClass pConnectionClass)
        {
            return Numero(pConnectionClass, "SELECT tipocambio FROM tipo_cambio WHERE moneda = ? AND fecha = (SELECT MAX(fecha) FROM tipo_cambio WHERE moneda = ? AND fecha <= ?)",
                pMoneda, pMoneda, DateTime.Today);
        }

        /// <summary>The date of the article's current price in the list; MinValue when it has none.</summary>
        public DateTime ObtenerFechaVigenciaListaPrecio(string pArticulo, string pListaPrecio, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, out Tuple<string, bool> pPermiso)
        {
            if (!Permitido(pArticulo, "LISPRE", pListaPrecio, pConnectionClass, pDatosLlamada, out pPermiso)) return DateTime.MinValue;
            object wFecha = Valor(pConnectionClass, "SELECT fecha FROM lista_precios WHERE lista = ? AND articulo = ?", pListaPrecio, pArticulo);
            return wFecha is DateTime ? (DateTime)wFecha : DateTime.MinValue;
        }

        public string ObtenerUnidadListaArticulo(string pArticulo, string pListaPrecio, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, out Tuple<string, bool> pPermiso)
        {
            if (!Permitido(pArticulo, "LISPRE", pListaPrecio, pConnectionClass, pDatosLlamada, out pPermiso)) return string.Empty;
            return Texto(Valor(pConnectionClass, "SELECT unidad FROM lista_precios WHERE lista = ? AND articulo = ?", pListaPrecio, pArticulo));
        }

        public string ObtenerMonedaArticuloListaPrecio(string pArticulo, string pListaPrecio, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, out Tuple<string, bool> pPermiso)
        {
            if (!Permitido(pArticulo, "LISPRE", pListaPrecio, pConnectionClass, pDatosLlamada, out pPermiso)) return string.Empty;
            return Texto(Valor(pConnectionClass, "SELECT moneda FROM lista_precios WHERE lista = ? AND articulo = ?", pListaPrecio, pArticulo));
        }

        /// <summary>The supplier's price of the article in the currency; 0 when there is none.</summary>
        public double ObtenerPrecioArticuloProveedor(string pArticulo, string pProveedor, string pMoneda, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, out Tuple<string, bool> pPermiso)
        {
            if (!Permitido(pArticulo, "CODIGO", pProveedor, pConnectionClass, pDatosLlamada, out pPermiso)) return 0;
            return Numero(pConnectionClass, "SELECT precio FROM articulos_proveedor WHERE proveedor = ? AND articulo = ? AND moneda = ?", pProveedor, pArticulo, pMoneda);
        }

        public DateTime ObtenerFechaVigenciaPrecioArticuloProveedor(string pArticulo, string pProveedor, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, out Tuple<string, bool> pPermiso)
        {
            if (!Permitido(pArticulo, "CODIGO", pProveedor, pConnectionClass, pDatosLlamada, out pPermiso)) return DateTime.MinValue;
            object wFecha = Valor(pConnectionClass, "SELECT MAX(fecha) FROM articulos_proveedor WHERE proveedor = ? AND articulo = ?", pProveedor, pArticulo);
            return wFecha is DateTime ? (DateTime)wFecha : DateTime.MinValue;
        }

        public string ObtenerUnidadArticuloProveedor(string pArticulo, string pProveedor, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, out Tuple<string, bool> pPermiso)
        {
            if (!Permitido(pArticulo, "CODIGO", pProveedor, pConnectionClass, pDatosLlamada, out pPermiso)) return string.Empty;
            return Texto(Valor(pConnectionClass, "SELECT MAX(unidad) FROM articulos_proveedor WHERE proveedor = ? AND articulo = ?", pProveedor, pArticulo));
        }

        /// <summary>How many of the article's principal unit the unit holds; 0 when the article has no such unit.</summary>
        public double ObtenerFactorConversionUnidad(string pArticulo, string pUnidad, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, out Tuple<string, bool> pPermiso)
        {
            if (!Permitido(pArticulo, null, null, pConnectionClass, pDatosLlamada, out pPermiso)) return 0;
            return Numero(pConnectionClass, "SELECT factor FROM articulos_unids WHERE articulo = ? AND unidad = ?", pArticulo, pUnidad);
        }

        /// <summary>The prices that the list keeps for the article in the currency (previous and current), by date.</summary>
        public List<Hashtable> ObtenerPreciosArticulo(string pArticulo, string pListaPrecio, string pMoneda, DateTime pDesde, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, out Tuple<string, bool> pPermiso)
        {
            if (!Permitido(pArticulo, "LISPRE", pListaPrecio, pConnectionClass, pDatosLlamada, out pPermiso)) return new List<Hashtable>();
            return Filas(pConnectionClass, "SELECT fechaant AS fecha, precioant AS precio FROM lista_precios WHERE lista = ? AND articulo = ? AND moneda = ? AND fechaant IS NOT NULL " +
                "UNION ALL SELECT fecha, precio FROM lista_precios WHERE lista = ? AND articulo = ? AND moneda = ? AND fecha IS NOT NULL ORDER BY fecha",
                pListaPrecio, pArticulo, pMoneda, pListaPrecio, pArticulo, pMoneda);
        }

        /// <summary>Whether the user may see the article and then, if named, the record pDato of pObjeto.</summary>
        private static bool Permitido(string pArticulo, string pObjeto, string pDato, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, out Tuple<string, bool> pPermiso)
        {
            ComponenteValidacion wValidacion = ComponenteValidacion.GetInstance(pConnectionClass.TipoBaseDatos);
            pPermiso = new Tuple<string, bool>("ARTICULO", wValidacion.ValidarPermisoDato(pDatosLlamada, "ARTICULO", "Consulta", pArticulo, pConnectionClass.TipoBaseDatos,
                pConnectionClass.ConnectionStringSistemaSeven, pConnectionClass.ContextoSevenSistema));
            if (pPermiso.Item2 && pObjeto != null)
                pPermiso = new Tuple<string, bool>(pObjeto, wValidacion.ValidarPermisoDato(pDatosLlamada, pObjeto, "Consulta", pDato, pConnectionClass.TipoBaseDatos,
                    pConnectionClass.ConnectionStringSistemaSeven, pConnectionClass.ContextoSevenSistema));
            return pPermiso.Item2;
        }

        /// <summary>The rows with a key per column: text trimmed, numbers as double, NULL as null.</summary>
        private static List<Hashtable> Filas(ConnectionClass pConnectionClass, string pSql, params object[] pValores)
        {
            List<Hashtable> wFilas = new List<Hashtable>();
            using (OdbcDataReader wDR = UtilDAL.Comando(pConnectionClass, pSql, pValores).ExecuteReader())
            {
                while (wDR.Read())
                {
                    Hashtable wFila = new Hashtable();
                    for (int i = 0; i < wDR.FieldCount; i++)
                    {
                        object wValor = wDR.GetValue(i);
                        wFila[wDR.GetName(i).ToLowerInvariant()] = wValor is DBNull ? null : wValor is string ? ((string)wValor).TrimEnd() : wValor is decimal ? Convert.ToDouble(wValor) : wValor;
                    }
                    wFilas.Add(wFila);
                }
            }
            return wFilas;
        }

        private static object Valor(ConnectionClass pConnectionClass, string pSql, params object[] pValores)
        {
            return UtilDAL.Comando(pConnectionClass, pSql, pValores).ExecuteScalar();
        }

        private static double Numero(ConnectionClass pConnectionClass, string pSql, params object[] pValores)
        {
            object wValor = Valor(pConnectionClass, pSql, pValores);
            return wValor == null || wValor is DBNull ? 0 : Convert.ToDouble(wValor);
        }

        private static string Texto(object pValor)
        {
            return pValor == null || pValor is DBNull ? string.Empty : Convert.ToString(pValor).TrimEnd();
        }
    }
}
