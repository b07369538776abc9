/*
 * Builds and runs keyset or numbered paging queries over the table mapped to each pageable entity.
 * GetPagingEntity must run first: it supplies the key order and the real column names that Leer
 * checks every projected or filtered name against. Both public paging methods feed Leer, which
 * builds one parameterized SELECT ordered by the keys and reads it only until enough rows are
 * kept. Skipping and permission checks happen as rows are read, so earlier rows are still fetched
 * and passed over.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using ConnectionUtils;
using DALDataObject;
using PSIGContracts;

namespace DALDataObjectEspecificos
{
    /// <summary>
    /// Pages through the table of an entity in the order of its key columns: the page after given
    /// key values, or a page by number. Column names are always the entity's own.
    /// </summary>
    public class DALPaginacion
    {
        /// <summary>Each entity that can be paged: its table, then its key columns.</summary>
        private static readonly Dictionary<EntidadPaginar, string[]> Tablas = new Dictionary<EntidadPaginar, string[]>
        {
            { EntidadPaginar.rubros, new[] { "rubros", "rubro" } },
            { EntidadPaginar.codigos, new[] { "codigos", "codigo" } },
            { EntidadPaginar.bases, new[] { "bases", "base" } },
            { EntidadPaginar.articulos, new[] { "articulos", "articulo" } },
            { EntidadPaginar.familias, new[] { "familias", "familia" } },
            { EntidadPaginar.estadisticas, new[] { "analisis_estad", "analisis" } },
            { EntidadPaginar.monedas, new[] { "monedas", "moneda" } },
            { EntidadPaginar.unidades, new[] { "partkv_unm", "unidad" } },
            { EntidadPaginar.articulos_unids, new[] { "partkv_unm", "unidad" } },
            { EntidadPaginar.estadosStock, new[] { "parstk_est", "estado" } },
            { EntidadPaginar.depositos, new[] { "parstk_dep", "codigo" } },
            { EntidadPaginar.lista_precios, new[] { "lista_precios", "lista", "articulo" } },
            { EntidadPaginar.articulo_precio, new[] { "lista_precios", "lista", "articulo" } },
            { EntidadPaginar.documentos, new[] { "paramdoc", "tipodoc" } },
            { EntidadPaginar.listaArticulo, new[] { "lista_precios", "lista", "articulo" } },
            { EntidadPaginar.articuloProveedor_Codigos, new[] { "articulos_proveedor", "proveedor", "articulo" } },
            { EntidadPaginar.articuloProveedor_Articulos, new[] { "articulos_proveedor", "proveedor", "articulo" } },
            { EntidadPaginar.dia, new[] { "dia", "numero" } },
            { EntidadPaginar.vistas, new[] { "plan_de_cuentas_vistas", "vista", "rubro" } },
            { EntidadPaginar.codigos_por_cuenta, new[] { "codigos_por_cuenta", "codigo" } },
            { EntidadPaginar.cuentaauxiliar, new[] { "cuentas_auxiliares", "tipo" } }
        };

        /// <summary>The entity's table and keys, with the columns that the table has in the database.</summary>
        public PagingEntity GetPagingEntity(EntidadPaginar pEntidadPaginar, ConnectionClass pConnectionClass, string pConnectionString, string pEmpresa, bool pLocal)
        {
            string[] wTabla;
            // An entity missing from Tablas cannot be paged, and the call fails before any query
            // runs.
            if (!Tablas.TryGetValue(pEntidadPaginar, out wTabla))
                throw new Exception("La entidad " + pEntidadPaginar + " no se puede paginar");
            PagingEntity wEntidad = new PagingEntity { Entidad = pEntidadPaginar, Tabla = wTabla[0], Claves = new List<string>(wTabla), Campos = new List<string>() };
            // Claves starts as a copy of the whole mapping, so removing index 0 drops the table
            // name and leaves only the key columns, in order.
            wEntidad.Claves.RemoveAt(0);
            // The always-false condition returns no rows but still yields the column metadata,
            // which is all that is needed here.
            using (OdbcDataReader wDR = UtilDAL.Comando(pConnectionClass, "SELECT * FROM " + wTabla[0] + " WHERE 1 = 0").ExecuteReader())
            {
                // Names are lowercased so that keys, written in lowercase in Tablas, compare equal
                // to them in Leer.
                for (int i = 0; i < wDR.FieldCount; i++) wEntidad.Campos.Add(wDR.GetName(i).ToLowerInvariant());
            }
            return wEntidad;
        }

        /// <summary>
        /// The pCantidad rows that follow the key values of pParamPagingFields (the first rows when
        /// there are none). With pDatosLlamada, rows the user may not see are passed over.
        /// </summary>
        public PagingResult PaginacionEntidad(PagingEntity pPagingEntity, List<DbField> pParamPagingFields, int pCantidad, List<string> pProyeccion, List<DbField> pFiltros, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, string pConnectionString)
        {
            // A skip of 0 means paging relies only on the WHERE built from the key values.
            return this.Leer(pPagingEntity, pParamPagingFields, 0, pCantidad, pProyeccion, pFiltros, pConnectionClass, pDatosLlamada);
        }

        /// <summary>Page pPagina (from 1) of pCantidad rows.</summary>
        public PagingResult PaginacionEntidadPagina(PagingEntity pPagingEntity, int pPagina, int pCantidad, List<string> pProyeccion, List<DbField> pFiltros, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, string pConnectionString)
        {
            // Page 3 of 20 skips 40 rows. Page 1 skips 0, and a page of 0 or less gives a skip
            // that is not positive, so it reads like page 1.
            return this.Leer(pPagingEntity, null, (pPagina - 1) * pCantidad, pCantidad, pProyeccion, pFiltros, pConnectionClass, pDatosLlamada);
        }

        private PagingResult Leer(PagingEntity pEntidad, List<DbField> pDesde, int pSaltar, int pCantidad, List<string> pProyeccion, List<DbField> pFiltros, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            // Key columns come first in the select list, because reading treats the first
            // Claves.Count fields as the key.
            List<string> wColumnas = new List<string>(pEntidad.Claves);
            foreach (string wCampo in (pProyeccion != null && pProyeccion.Count > 0 ? pProyeccion : pEntidad.Campos))
            {
                string wColumna = Columna(pEntidad, wCampo);
                // A projected column that is already a key is not selected twice.
                if (!wColumnas.Contains(wColumna)) wColumnas.Add(wColumna);
            }

            List<string> wCondiciones = new List<string>();
            List<object> wValores = new List<object>();
            // Filter values are added before any key values because their conditions come first in
            // the WHERE, and the markers bind by position.
            foreach (DbField wFiltro in pFiltros ?? new List<DbField>())
            {
                wCondiciones.Add(Columna(pEntidad, wFiltro.Nombre) + " = ?");
                wValores.Add(wFiltro.Valor);
            }
            if (pDesde != null && pDesde.Count > 0)
            {
                // After the given keys: (k1 > v1) OR (k1 = v1 AND k2 > v2) OR ...
                List<string> wAlternativas = new List<string>();
                // With keys (a, b) and values a=5, b=7, this builds (a > ?) OR (a = ? AND b > ?)
                // and adds the values 5, 5, 7.
                for (int i = 0; i < pEntidad.Claves.Count; i++)
                {
                    string wAlternativa = "";
                    for (int j = 0; j <= i; j++)
                    {
                        string wClave = pEntidad.Claves[j];
                        // Key values are matched to key names regardless of case, and each earlier
                        // key's value is added again in every later alternative.
                        DbField wValor = pDesde.Find(f => string.Equals(f.Nombre, wClave, StringComparison.OrdinalIgnoreCase));
                        if (wValor == null) throw new Exception("Falta el valor de la clave " + wClave);
                        wAlternativa += (j > 0 ? " AND " : "") + wClave + (j < i ? " = ?" : " > ?");
                        wValores.Add(wValor.Valor);
                    }
                    wAlternativas.Add("(" + wAlternativa + ")");
                }
                wCondiciones.Add("(" + string.Join(" OR ", wAlternativas) + ")");
            }

            // Ordering by all the keys gives a fixed order, which both the after-key condition and
            // the skip count depend on.
            string wSql = "SELECT " + string.Join(", ", wColumnas) + " FROM " + pEntidad.Tabla +
                (wCondiciones.Count > 0 ? " WHERE " + string.Join(" AND ", wCondiciones) : "") +
                " ORDER BY " + string.Join(", ", pEntidad.Claves);

            PagingResult wResultado = new PagingResult { Registros = new List<List<DbField>>() };
            using (OdbcDataReader wDR = UtilDAL.Comando(pConnectionClass, wSql, wValores.ToArray()).ExecuteReader())
            {
                // The count is checked before Read, so no row past the page is consumed. A
                // pCantidad of 0 or less returns no rows.
                while (wResultado.Registros.Count < pCantidad && wDR.Read())
                {
                    List<DbField> wFila = new List<DbField>();
                    string wDato = "";
                    for (int i = 0; i < wDR.FieldCount; i++)
                    {
                        object wValor = wDR.IsDBNull(i) ? null : wDR.GetValue(i);
                        // Trailing spaces are removed from text values, as returned by fixed-width
                        // columns.
                        if (wValor is string) wValor = ((string)wValor).TrimEnd();
                        // Field names come from wColumnas by position, since the reader returns
                        // columns in select-list order.
                        wFila.Add(new DbField { Nombre = wColumnas[i], Valor = wValor });
                        // Key values are joined with no separator, for example lista "A" and
                        // articulo "12" give "A12" for the permission check.
                        if (i < pEntidad.Claves.Count) wDato += Convert.ToString(wValor);
                    }
                    // Rows the user may not see are dropped before the skip counts down, so page
                    // numbers count only visible rows.
                    if (pDatosLlamada != null && !ComponenteValidacion.GetInstance(pConnectionClass.TipoBaseDatos).ValidarPermisoDato(pDatosLlamada, pEntidad.Entidad.ToString(), "Consulta", wDato, pConnectionClass.TipoBaseDatos, pConnectionClass.ConnectionStringSistemaSeven, pConnectionClass.ContextoSevenSistema))
                        continue;
                    if (pSaltar > 0)
                    {
                        pSaltar--;
                        continue;
                    }
                    wResultado.Registros.Add(wFila);
                }
            }
            return wResultado;
        }

        /// <summary>The entity's own name of the column pCampo; a name the entity lacks is an error.</summary>
        private static string Columna(PagingEntity pEntidad, string pCampo)
        {
            // The lookup ignores case but returns the name as read from the table, so only real
            // column names reach the SQL.
            string wColumna = pEntidad.Campos.Find(c => string.Equals(c, pCampo, StringComparison.OrdinalIgnoreCase));
            if (wColumna == null) throw new Exception("La entidad " + pEntidad.Entidad + " no tiene el campo " + pCampo);
            return wColumna;
        }
    }
}
