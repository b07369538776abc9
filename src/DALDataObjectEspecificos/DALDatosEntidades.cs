/*
 * Reads master data through parameterised ODBC commands built with UtilDAL.Comando, in three ways:
 * single row classes behind a permission check (LeerConPermiso), text values (Valor, Valores), and
 * lists of contract objects filled by reflection (LeerContratos). Most list methods take a filter
 * object; Filtro turns its non-empty properties into AND conditions placed after WHERE 1 = 1 and
 * pushes their values in marker order. Code and article lists can then run more queries for each
 * row to add attributes, links or units. The TipoBD given to the constructor is used only when a
 * method gets a bare OdbcConnection.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Globalization;
using System.Linq;
using System.Reflection;
using ConnectionUtils;
using DALDataObject;
using DBClases;
using PSIGContracts;
using PSIGContractsNull;

namespace DALDataObjectEspecificos
{
    /// <summary>
    /// Reads the company's master data (accounts, codes, articles, families, currencies, parameters,
    /// contacts and other catalogues) for DatosEntidades. A record read with a permission flag is
    /// returned only when the caller's user may see it.
    /// </summary>
    public class DALDatosEntidades
    {
        /// <summary>
        /// Read only by GetArticuloAlternativo, to wrap its bare connection.
        /// </summary>
        private TipoBD mTipoBD;

        public DALDatosEntidades(TipoBD pTipoBD)
        {
            this.mTipoBD = pTipoBD;
        }

        #region Atributos de las entidades

        /// <summary>Whether codigos has the truc (kind of RUC) column.</summary>
        public bool ExisteTRuc(OdbcConnection pConn)
        {
            try
            {
                // WHERE 1 = 0 returns no rows, so the command only checks that the column can be
                // selected. An OdbcException, such as an unknown column, gives false; other
                // exceptions pass through.
                using (OdbcDataReader wDR = new OdbcCommand("SELECT truc FROM codigos WHERE 1 = 0", pConn).ExecuteReader())
                    return true;
            }
            catch (OdbcException)
            {
                return false;
            }
        }

        public List<DBCodigos_Cfg> GetAtributosCodificablesCodigo(ConnectionClass pConnectionClass, string pEmpresa, bool pEsLocal)
        {
            // The result depends only on the connection; pEmpresa and pEsLocal do not change the
            // query.
            return UtilDAL.Leer<DBCodigos_Cfg>(pConnectionClass, "SELECT * FROM codigos_cfg ORDER BY atributo");
        }

        public List<DBParam_Adic_Codigos> GetVinculosAdicionalesCodigo(ConnectionClass pConnectionClass, string pEmpresa, bool pEsLocal)
        {
            return UtilDAL.Leer<DBParam_Adic_Codigos>(pConnectionClass, "SELECT * FROM param_adic_codigos ORDER BY adicional");
        }

        public List<DBParstk_Atributos> GetAtributosCodificablesArticulo(ConnectionClass pConnectionClass, string pEmpresa, bool pEsLocal)
        {
            return UtilDAL.Leer<DBParstk_Atributos>(pConnectionClass, "SELECT * FROM parstk_atributos ORDER BY atributo");
        }

        public List<DBParstk_Adic> GetVinculosAdicionalesArticulo(ConnectionClass pConnectionClass, string pEmpresa, bool pEsLocal)
        {
            return UtilDAL.Leer<DBParstk_Adic>(pConnectionClass, "SELECT * FROM parstk_adic ORDER BY adicional");
        }

        #endregion

        #region Un registro, con permiso

        public DBLista_Precios GetLisPre(string pLista, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, ref bool pPuedeVer)
        {
            // LISPRE is the permission object; the list code is both the key checked and the value
            // matched.
            return LeerConPermiso<DBLista_Precios>("LISPRE", "SELECT * FROM lista_precios WHERE lista = ?", pLista, pConnectionClass, pDatosLlamada, ref pPuedeVer);
        }

        public DBRubro GetRubro(string pRubro, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, ref bool pPuedeVer)
        {
            // Same permission object as GetRubroVista, so one grant covers both the account and
            // its view row.
            return LeerConPermiso<DBRubro>("PLACUE", "SELECT * FROM plan_de_cuentas WHERE rubro = ?", pRubro, pConnectionClass, pDatosLlamada, ref pPuedeVer);
        }

        public DBPlan_de_Cuentas_Vistas GetRubroVista(string pRubro, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, ref bool pPuedeVer)
        {
            return LeerConPermiso<DBPlan_de_Cuentas_Vistas>("PLACUE", "SELECT * FROM plan_de_cuentas_vistas WHERE rubro = ?", pRubro, pConnectionClass, pDatosLlamada, ref pPuedeVer);
        }

        public DBCodigo GetCodigo(string pCodigo, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, ref bool pPuedeVer)
        {
            return LeerConPermiso<DBCodigo>("CODIGO", "SELECT * FROM codigos WHERE codigo = ?", pCodigo, pConnectionClass, pDatosLlamada, ref pPuedeVer);
        }

        public DBBase GetBase(string pBase, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, ref bool pPuedeVer)
        {
            return LeerConPermiso<DBBase>("BASE", "SELECT * FROM bases WHERE base = ?", pBase, pConnectionClass, pDatosLlamada, ref pPuedeVer);
        }

        public DBArticulo GetArticulo(string pArticulo, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, ref bool pPuedeVer)
        {
            return LeerConPermiso<DBArticulo>("ARTICULO", "SELECT * FROM articulos WHERE articulo = ?", pArticulo, pConnectionClass, pDatosLlamada, ref pPuedeVer);
        }

        public DBFamilia GetFamilia(string pFamilia, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, ref bool pPuedeVer)
        {
            return LeerConPermiso<DBFamilia>("FAMILIA", "SELECT * FROM familias WHERE familia = ?", pFamilia, pConnectionClass, pDatosLlamada, ref pPuedeVer);
        }

        public DBParamDoc GetParamDoc(string pTipoDoc, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, ref bool pPuedeVer)
        {
            return LeerConPermiso<DBParamDoc>("PARAMDOC", "SELECT * FROM paramdoc WHERE tipodoc = ?", pTipoDoc, pConnectionClass, pDatosLlamada, ref pPuedeVer);
        }

        public DBCuentas_Auxiliares GetCuentaAuxiliar(string pCuentaAuxiliar, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, ref bool pPuedeVer)
        {
            // The key is matched against the tipo column of cuentas_auxiliares.
            return LeerConPermiso<DBCuentas_Auxiliares>("CUENTAAUX", "SELECT * FROM cuentas_auxiliares WHERE tipo = ?", pCuentaAuxiliar, pConnectionClass, pDatosLlamada, ref pPuedeVer);
        }

        public DBAnalisis_Estad GetEstadistica(string pEstadistica, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, ref bool pPuedeVer)
        {
            return LeerConPermiso<DBAnalisis_Estad>("ESTADISTICA", "SELECT * FROM analisis_estad WHERE analisis = ?", pEstadistica, pConnectionClass, pDatosLlamada, ref pPuedeVer);
        }

        public DBMoneda GetMoneda(string pMoneda, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, ref bool pPuedeVer)
        {
            return LeerConPermiso<DBMoneda>("MONEDA", "SELECT * FROM monedas WHERE moneda = ?", pMoneda, pConnectionClass, pDatosLlamada, ref pPuedeVer);
        }

        /// <summary>
        /// Asks the permission service whether the caller's user may see the record pClave of
        /// pObjeto, and reads the record (null when it does not exist) only when he may.
        /// </summary>
        private T LeerConPermiso<T>(string pObjeto, string pSql, string pClave, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada, ref bool pPuedeVer) where T : DBRegistro, new()
        {
            // pPuedeVer is set before any read. When it is false, null is returned without
            // querying the company table. When it is true and the row is missing, null is returned
            // too, so callers tell the two cases apart by pPuedeVer.
            pPuedeVer = ComponenteValidacion.GetInstance(pConnectionClass.TipoBaseDatos).ValidarPermisoDato(pDatosLlamada, pObjeto, "Consulta", pClave, pConnectionClass.TipoBaseDatos, pConnectionClass.ConnectionStringSistemaSeven, pConnectionClass.ContextoSevenSistema);
            return pPuedeVer ? UtilDAL.LeerUno<T>(pConnectionClass, pSql, pClave) : null;
        }

        #endregion

        #region Atributos codificados, vínculos, datos adicionales y unidades

        public string GetAtributoCodificadoCodigo(string pCodigo, int pNumero, ConnectionClass pConnectionClass, string pEmpresa, bool pEsLocal)
        {
            // Valor returns "" both when no row matches and when the value is NULL.
            return Valor(pConnectionClass, "SELECT valor FROM codigos_atributos WHERE codigo = ? AND atributo = ?", pCodigo, pNumero);
        }

        public string GetVinculoAdicionalCodigo(string pCodigo, int pNumero, ConnectionClass pConnectionClass, string pEmpresa, bool pEsLocal)
        {
            return Valor(pConnectionClass, "SELECT valor FROM codigos_adicionales WHERE codigo = ? AND adicional = ?", pCodigo, pNumero);
        }

        public string GetDatosAdicionalesCodigo(string pCodigo, ConnectionClass pConnectionClass)
        {
            return Valor(pConnectionClass, "SELECT texto FROM codigos WHERE codigo = ?", pCodigo);
        }

        public string GetAtributoCodificadoArticulo(string pArticulo, int pNumero, ConnectionClass pConnectionClass, string pEmpresa, bool pEsLocal)
        {
            return Valor(pConnectionClass, "SELECT valor FROM articulos_atributos WHERE articulo = ? AND atributo = ?", pArticulo, pNumero);
        }

        public string GetVinculoAdicionalArticulo(string pArticulo, int pNumero, ConnectionClass pConnectionClass, string pEmpresa, bool pEsLocal)
        {
            return Valor(pConnectionClass, "SELECT valor FROM articulos_adicionales WHERE articulo = ? AND adicional = ?", pArticulo, pNumero);
        }

        public string GetDatosAdicionalesArticulo(string pArticulo, ConnectionClass pConnectionClass)
        {
            return Valor(pConnectionClass, "SELECT texto FROM articulos WHERE articulo = ?", pArticulo);
        }

        /// <summary>The unit number pNumero of the article: 1 is the principal one, 2 to 10 the secondary ones.</summary>
        public string GetUnidadArticulo(string pArticulo, int pNumero, ConnectionClass pConnectionClass, string pEmpresa, bool pEsLocal)
        {
            return Valor(pConnectionClass, "SELECT unidad FROM articulos_unids WHERE articulo = ? AND numero = ?", pArticulo, pNumero);
        }

        public string GetFactorConverUnidadArticulo(string pArticulo, int pNumero, ConnectionClass pConnectionClass, string pEmpresa, bool pEsLocal)
        {
            // The factor comes back as invariant-culture text, so 2.5 is "2.5" whatever the
            // machine culture.
            return Valor(pConnectionClass, "SELECT factor FROM articulos_unids WHERE articulo = ? AND numero = ?", pArticulo, pNumero);
        }

        public string GetDecimalesUnidadArticulo(string pArticulo, int pNumero, ConnectionClass pConnectionClass, string pEmpresa, bool pEsLocal)
        {
            return Valor(pConnectionClass, "SELECT decimales FROM articulos_unids WHERE articulo = ? AND numero = ?", pArticulo, pNumero);
        }

        public List<DatoArticuloUnidades> GetArticulosUnidades(DatoArticuloUnidades pFiltro, ConnectionClass pConnectionClass)
        {
            // Only pFiltro.Articulo is used; the units come back in number order, principal unit
            // first.
            return LeerContratos<DatoArticuloUnidades>(pConnectionClass, "SELECT * FROM articulos_unids WHERE articulo = ? ORDER BY numero", pFiltro.Articulo);
        }

        #endregion

        #region Empresa, parámetros y vencimientos

        public DBParam_Sistema GetParamSistema(ConnectionClass pConnectionClass, string pEmpresa, bool pEsLocal)
        {
            // LeerUno gives null for an empty param_sistema, and the first row returned when there
            // are several (no ORDER BY).
            return UtilDAL.LeerUno<DBParam_Sistema>(pConnectionClass, "SELECT * FROM param_sistema");
        }

        public DBParam_Control GetParamControl(ConnectionClass pConnectionClass, string pEmpresa, bool pEsLocal)
        {
            return UtilDAL.LeerUno<DBParam_Control>(pConnectionClass, "SELECT * FROM param_control");
        }

        /// <summary>The kind of database the company is kept in: the one its connection reaches.</summary>
        public TipoBD GetTipoBD(ConnectionClass pConnectionClass, string pEmpresa, bool pEsLocal)
        {
            // No query runs; the kind comes from the wrapper the caller built.
            return pConnectionClass.TipoBaseDatos;
        }

        /// <summary>
        /// How many due dates of the code in the account (and, when given, the document) fall
        /// between the two dates in the book pContabilidad (CONTMN or CONTME).
        /// </summary>
        public double Vencimientos(string pRubro, string pCodigo, string pDocumento, string pContabilidad, DateTime pfechaDesde, DateTime pfechaHasta, ConnectionClass pConnectionClass)
        {
            // Both dates are cut to midnight before binding, and BETWEEN includes both ends.
            List<object> wValores = new List<object> { pCodigo, pContabilidad, pfechaDesde.Date, pfechaHasta.Date };
            string wSql = "SELECT COUNT(*) FROM vencimientos WHERE codigo = ? AND contabilidad = ? AND fecha BETWEEN ? AND ?";
            // The optional conditions append their values right after adding their markers, so the
            // list stays in marker order.
            if (!String.IsNullOrEmpty(pRubro)) { wSql += " AND rubro = ?"; wValores.Add(pRubro); }
            if (!String.IsNullOrEmpty(pDocumento)) { wSql += " AND documento = ?"; wValores.Add(pDocumento); }
            // The database's COUNT type is converted to double.
            return Convert.ToDouble(UtilDAL.Comando(pConnectionClass, wSql, wValores.ToArray()).ExecuteScalar());
        }

        #endregion

        #region Contactos

        public List<EmpresaCategorias> GetContactos_Empresa(List<string> pEmpresas, List<string> pCategorias, List<string> pContactos, ConnectionClass pConnectionClass)
        {
            List<object> wValores = new List<object>();
            // Values are added by En as the string is built left to right, so they follow marker
            // order. Categories and contacts narrow the result only when their lists are not
            // empty.
            string wSql = "SELECT empresa, categoria, contacto, nombre FROM contactos WHERE " + En("empresa", pEmpresas, wValores)
                + (pCategorias.Count > 0 ? " AND " + En("categoria", pCategorias, wValores) : "")
                + (pContactos.Count > 0 ? " AND " + En("contacto", pContactos, wValores) : "")
                + " ORDER BY empresa, categoria, contacto";
            return LeerContratos<EmpresaCategorias>(pConnectionClass, wSql, wValores.ToArray());
        }

        public List<CategoriaEmpresas> GetContactos_Categoria(List<string> pCategorias, List<string> pEmpresas, ConnectionClass pConnectionClass)
        {
            List<object> wValores = new List<object>();
            // DISTINCT keeps one row per category and company pair, whatever the number of
            // contacts.
            string wSql = "SELECT DISTINCT categoria, empresa FROM contactos WHERE " + En("categoria", pCategorias, wValores)
                + (pEmpresas.Count > 0 ? " AND " + En("empresa", pEmpresas, wValores) : "")
                + " ORDER BY categoria, empresa";
            return LeerContratos<CategoriaEmpresas>(pConnectionClass, wSql, wValores.ToArray());
        }

        public ContactoCompleto GetContacto(string pEmpresa, string pContacto, ConnectionClass pConnectionClass)
        {
            // FirstOrDefault gives null when the company has no such contact.
            return LeerContratos<ContactoCompleto>(pConnectionClass, "SELECT * FROM contactos WHERE empresa = ? AND contacto = ?", pEmpresa, pContacto).FirstOrDefault();
        }

        #endregion

        #region Códigos

        public List<DatoCodigo> GetCodigos(DatoCodigo pFiltro, DatoCodigoProyeccion pProyeccion, ConnectionClass pConnectionClass)
        {
            List<object> wValores = new List<object>();
            // Each "c.x" column is compared with the filter's property x.
            string wWhere = Filtro(pFiltro, wValores, "c.codigo", "c.nombre", "c.razonsoc", "c.cedula", "c.ruc");
            return Codigos<DatoCodigo>("codigos c", wWhere, wValores, pProyeccion, pConnectionClass);
        }

        /// <summary>The codes matching the filter; with pGrupoEconomico, only those of that economic group.</summary>
        public List<DatoCodigoNull> GetCodigosNull(string pGrupoEconomico, DatoCodigoNull pFiltro, DatoCodigoProyeccion pProyeccion, ConnectionClass pConnectionClass)
        {
            List<object> wValores = new List<object>();
            string wDesde = "codigos c";
            if (!String.IsNullOrEmpty(pGrupoEconomico))
            {
                // The group value is added before Filtro's values because this JOIN marker comes
                // before the WHERE markers in the SQL.
                wDesde += " INNER JOIN grupos_economicos g ON g.codigo = c.codigo AND g.grupo = ?";
                wValores.Add(pGrupoEconomico);
            }
            string wWhere = Filtro(pFiltro, wValores, "c.codigo", "c.nombre", "c.razonsoc", "c.cedula", "c.ruc", "c.mcredito");
            return Codigos<DatoCodigoNull>(wDesde, wWhere, wValores, pProyeccion, pConnectionClass);
        }

        public List<DatoCodigo> GetCodigosFromCuentaAuxiliar(string pCuentaAuxiliar, DatoCodigoProyeccion pProyeccion, ConnectionClass pConnectionClass)
        {
            // An empty pWhere leaves only WHERE 1 = 1, so every code linked to the account type is
            // listed.
            return Codigos<DatoCodigo>("codigos c INNER JOIN codigos_por_cuenta cc ON cc.codigo = c.codigo AND cc.tipo = ?", "", new List<object> { pCuentaAuxiliar }, pProyeccion, pConnectionClass);
        }

        public List<DatoCodigoNull> GetCodigosFromCuentaAuxiliarFiltrado(string pCuentaAuxiliar, DatoCodigoNull pFiltro, DatoCodigoProyeccion pProyeccion, ConnectionClass pConnectionClass)
        {
            // The account type goes first because its marker sits in the JOIN, before the filter's
            // markers.
            List<object> wValores = new List<object> { pCuentaAuxiliar };
            string wWhere = Filtro(pFiltro, wValores, "c.codigo", "c.nombre", "c.razonsoc", "c.cedula", "c.ruc", "c.mcredito");
            return Codigos<DatoCodigoNull>("codigos c INNER JOIN codigos_por_cuenta cc ON cc.codigo = c.codigo AND cc.tipo = ?", wWhere, wValores, pProyeccion, pConnectionClass);
        }

        /// <summary>
        /// The codes of pDesde that pass pWhere, in code order, with their text, codified attributes
        /// and additional links when the projection marks them.
        /// </summary>
        private List<T> Codigos<T>(string pDesde, string pWhere, List<object> pValores, DatoCodigoProyeccion pProyeccion, ConnectionClass pConnectionClass) where T : new()
        {
            // texto is selected only when the projection asks; properties with no column keep
            // their default values.
            string wSql = "SELECT c.codigo, c.nombre, c.razonsoc, c.cedula, c.ruc, c.mcredito" + (pProyeccion.Texto ? ", c.texto" : "")
                + " FROM " + pDesde + " WHERE 1 = 1" + pWhere + " ORDER BY c.codigo";
            List<T> wCodigos = LeerContratos<T>(pConnectionClass, wSql, pValores.ToArray());
            foreach (T wCodigo in wCodigos)
            {
                // T must have a public Codigo property, and Atributos or Vinculos when those flags
                // are set. Otherwise GetProperty returns null and the call throws.
                object wClave = typeof(T).GetProperty("Codigo").GetValue(wCodigo);
                // Each flag costs one more query per code: 100 codes with both flags take 1 + 200
                // queries.
                if (pProyeccion.Atributos)
                    typeof(T).GetProperty("Atributos").SetValue(wCodigo, Valores(pConnectionClass, "SELECT valor FROM codigos_atributos WHERE codigo = ? ORDER BY atributo", wClave));
                if (pProyeccion.Vinculos)
                    typeof(T).GetProperty("Vinculos").SetValue(wCodigo, Valores(pConnectionClass, "SELECT valor FROM codigos_adicionales WHERE codigo = ? ORDER BY adicional", wClave));
            }
            return wCodigos;
        }

        #endregion

        #region Artículos

        public List<DatoArticulo> GetArticulos01(DatoArticulo pFiltro, DatoArticuloProyeccion pProyeccion, ConnectionClass pConnectionClass)
        {
            List<object> wValores = new List<object>();
            // Filters on five columns, family included; GetArticulos02 filters on four and splits
            // the family afterwards.
            string wWhere = Filtro(pFiltro, wValores, "articulo", "nombre", "familia", "activo", "tipovar");
            List<DatoArticulo> wArticulos = LeerContratos<DatoArticulo>(pConnectionClass,
                "SELECT articulo, nombre, familia, activo, tipovar" + (pProyeccion.Texto ? ", texto" : "") + " FROM articulos WHERE 1 = 1" + wWhere + " ORDER BY articulo", wValores.ToArray());
            if (pProyeccion.Unidades)
                wArticulos.ForEach(a => a.Unidades = GetArticulosUnidades(new DatoArticuloUnidades { Articulo = a.Articulo }, pConnectionClass));
            return wArticulos;
        }

        /// <summary>The articles matching the filter, with their family code split into family, group and subgroup.</summary>
        public List<DatoArticuloNull> GetArticulos02(DatoArticuloNull pFiltro, DatoArticuloNullProyeccion pProyeccion, ConnectionClass pConnectionClass, bool pEsLocal)
        {
            List<object> wValores = new List<object>();
            string wWhere = Filtro(pFiltro, wValores, "articulo", "nombre", "activo", "tipovar");
            List<DatoArticuloNull> wArticulos = LeerContratos<DatoArticuloNull>(pConnectionClass,
                "SELECT articulo, nombre, familia, activo, tipovar" + (pProyeccion.Texto ? ", texto" : "") + " FROM articulos WHERE 1 = 1" + wWhere + " ORDER BY articulo", wValores.ToArray());
            // Read once for the whole list; it needs a parstk row, or wLargos is null and the loop
            // throws.
            FamiliaGrupoSubGrupo wLargos = ObtenerLargoFamiliaGrupoSubGrupo(pConnectionClass, pEsLocal);
            foreach (DatoArticuloNull wArticulo in wArticulos)
            {
                // Example: with lengths 2, 3 and 2, family "01A" is padded to seven characters,
                // giving Familia "01", Grupo "A" and SubGrupo "". Characters past the sum of the
                // lengths are ignored.
                string wCodigo = (wArticulo.Familia ?? "").PadRight(wLargos.Familia + wLargos.Grupo + wLargos.SubGrupo);
                wArticulo.Familia = wCodigo.Substring(0, wLargos.Familia).TrimEnd();
                wArticulo.Grupo = wCodigo.Substring(wLargos.Familia, wLargos.Grupo).TrimEnd();
                wArticulo.SubGrupo = wCodigo.Substring(wLargos.Familia + wLargos.Grupo, wLargos.SubGrupo).TrimEnd();
                if (pProyeccion.Unidades)
                    wArticulo.Unidades = GetArticulosUnidades(new DatoArticuloUnidades { Articulo = wArticulo.Articulo }, pConnectionClass);
            }
            return wArticulos;
        }

        /// <summary>The current and previous prices in the price lists; the filter's null properties match any.</summary>
        public List<DatoArticuloPrecioActualAnterior> GetArticuloPrecio_PrecioAnt(DatoArticuloPrecioActualAnterior pFiltro, ConnectionClass pConnectionClass, bool pEsLocal)
        {
            List<object> wValores = new List<object>();
            // A property left null or "" adds no condition, so it matches any value.
            string wWhere = Filtro(pFiltro, wValores, "articulo", "lista", "moneda", "unidad", "precio", "fecha");
            return LeerContratos<DatoArticuloPrecioActualAnterior>(pConnectionClass,
                "SELECT articulo, lista, moneda, unidad, precio, fecha, precioant, fechaant FROM lista_precios WHERE 1 = 1" + wWhere + " ORDER BY lista, articulo, moneda", wValores.ToArray());
        }

        public List<DatoArticuloAlternativo> GetArticuloAlternativo(string pArticulo, OdbcConnection pConn)
        {
            // The wrapper built here has no system database set, and the permission service is not
            // called.
            return LeerContratos<DatoArticuloAlternativo>(new ConnectionClass(pConn, this.mTipoBD),
                "SELECT aa.articulo, aa.alternativo, a.nombre FROM articulos_alternativos aa INNER JOIN articulos a ON a.articulo = aa.alternativo WHERE aa.articulo = ? ORDER BY aa.alternativo", pArticulo);
        }

        public List<DatoTipoVariedad> GetDatoTipoVariedad(DatoTipoVariedad pFiltro, ConnectionClass pConnectionClass)
        {
            List<object> wValores = new List<object>();
            string wWhere = Filtro(pFiltro, wValores, "tipovar");
            // SELECT * fills the contract by column names, matched to property names without
            // regard to case.
            return LeerContratos<DatoTipoVariedad>(pConnectionClass, "SELECT * FROM tipos_variedad WHERE 1 = 1" + wWhere + " ORDER BY tipovar", wValores.ToArray());
        }

        #endregion

        #region Familias y otros catálogos

        public List<DatoFamilia> GetFamilias01(DatoFamilia pFiltro, ConnectionClass pConnectionClass)
        {
            List<object> wValores = new List<object>();
            string wWhere = Filtro(pFiltro, wValores, "familia", "unidad");
            return LeerContratos<DatoFamilia>(pConnectionClass, "SELECT * FROM familias WHERE 1 = 1" + wWhere + " ORDER BY familia", wValores.ToArray());
        }

        /// <summary>The lengths of the family, group and subgroup parts of a family code (stock parameters).</summary>
        public FamiliaGrupoSubGrupo ObtenerLargoFamiliaGrupoSubGrupo(ConnectionClass pConnectionClass, bool pEsLocal)
        {
            // The aliases rename the parstk columns to the property names Familia, Grupo and
            // SubGrupo; null when parstk is empty.
            return LeerContratos<FamiliaGrupoSubGrupo>(pConnectionClass, "SELECT largofamilia AS familia, largogrupo AS grupo, largosubgrupo AS subgrupo FROM parstk").FirstOrDefault();
        }

        public List<DatoHorario> GetHorarios(DatoHorario pFiltro, ConnectionClass pConnectionClass)
        {
            List<object> wValores = new List<object>();
            string wWhere = Filtro(pFiltro, wValores, "horario");
            return LeerContratos<DatoHorario>(pConnectionClass, "SELECT * FROM horarios WHERE 1 = 1" + wWhere + " ORDER BY horario", wValores.ToArray());
        }

        public List<DatoEscalDtResponse> GetEscalDtn(DatoEscalDtRequest pFiltro, ConnectionClass pConnectionClass)
        {
            List<object> wValores = new List<object>();
            string wWhere = Filtro(pFiltro, wValores, "escala");
            // Rows are ordered by scale and then by the from value.
            return LeerContratos<DatoEscalDtResponse>(pConnectionClass, "SELECT * FROM escaldt WHERE 1 = 1" + wWhere + " ORDER BY escala, desde", wValores.ToArray());
        }

        /// <summary>The currency's exchange rate of the date, or with pFechaExacta false the latest one on or before it.</summary>
        public List<DatoTipoCambio> GetTipoCambio(string pMoneda, DateTime pFecha, bool pFechaExacta, ConnectionClass pConnectionClass)
        {
            if (pFechaExacta)
                return LeerContratos<DatoTipoCambio>(pConnectionClass, "SELECT * FROM tipo_cambio WHERE moneda = ? AND fecha = ?", pMoneda, pFecha.Date);
            return LeerContratos<DatoTipoCambio>(pConnectionClass,
                "SELECT * FROM tipo_cambio WHERE moneda = ? AND fecha = (SELECT MAX(fecha) FROM tipo_cambio WHERE moneda = ? AND fecha <= ?)", pMoneda, pMoneda, pFecha.Date);
        }

        public List<DatoRubro> GetRubros(DatoRubro pFiltro, ConnectionClass pConnectionClass)
        {
            List<object> wValores = new List<object>();
            string wWhere = Filtro(pFiltro, wValores, "rubro", "moneda", "apertura", "tipo");
            return LeerContratos<DatoRubro>(pConnectionClass, "SELECT * FROM plan_de_cuentas WHERE 1 = 1" + wWhere + " ORDER BY rubro", wValores.ToArray());
        }

        public List<FormaDePago> GetFormaPago(FormaDePago pFiltro, ConnectionClass pConnectionClass)
        {
            List<object> wValores = new List<object>();
            string wWhere = Filtro(pFiltro, wValores, "formapago");
            return LeerContratos<FormaDePago>(pConnectionClass, "SELECT * FROM formas_pago WHERE 1 = 1" + wWhere + " ORDER BY formapago", wValores.ToArray());
        }

        /// <summary>The name, phone and e-mail of the users matching the filter.</summary>
        public List<DatoUsuario> GetDatoUsuario(DatoUsuario pFiltro, ConnectionClass pConnectionClass)
        {
            List<object> wValores = new List<object>();
            string wWhere = Filtro(pFiltro, wValores, "usuario");
            // A filter with no user set lists every row of datos_usuarios.
            return LeerContratos<DatoUsuario>(pConnectionClass, "SELECT * FROM datos_usuarios WHERE 1 = 1" + wWhere + " ORDER BY usuario", wValores.ToArray());
        }

        #endregion

        #region Lectura

        /// <summary>The first column of the first row as text, trimmed; "" when there is none.</summary>
        private static string Valor(ConnectionClass pConnectionClass, string pSql, params object[] pValores)
        {
            // ExecuteScalar gives null when there is no row and DBNull for a NULL value; both
            // become "".
            object wValor = UtilDAL.Comando(pConnectionClass, pSql, pValores).ExecuteScalar();
            return wValor == null || wValor is DBNull ? string.Empty : Convert.ToString(wValor, CultureInfo.InvariantCulture).TrimEnd();
        }

        /// <summary>The first column of every row as text, trimmed.</summary>
        private static List<string> Valores(ConnectionClass pConnectionClass, string pSql, params object[] pValores)
        {
            List<string> wLista = new List<string>();
            using (OdbcDataReader wDR = UtilDAL.Comando(pConnectionClass, pSql, pValores).ExecuteReader())
                while (wDR.Read()) wLista.Add(wDR.IsDBNull(0) ? string.Empty : Convert.ToString(wDR.GetValue(0), CultureInfo.InvariantCulture).TrimEnd());
            return wLista;
        }

        /// <summary>The rows read as contracts: each column fills the property of its name, if any.</summary>
        private static List<T> LeerContratos<T>(ConnectionClass pConnectionClass, string pSql, params object[] pValores) where T : new()
        {
            List<T> wFilas = new List<T>();
            using (OdbcDataReader wDR = UtilDAL.Comando(pConnectionClass, pSql, pValores).ExecuteReader())
            {
                while (wDR.Read())
                {
                    T wFila = new T();
                    for (int i = 0; i < wDR.FieldCount; i++)
                    {
                        // Matching ignores case, so a razonsoc column fills a RazonSoc property.
                        // Columns with no property, and NULL values, leave the property at its
                        // default.
                        PropertyInfo wProp = typeof(T).GetProperty(wDR.GetName(i), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                        if (wProp == null || wDR.IsDBNull(i)) continue;
                        // Nullable types are unwrapped because Convert.ChangeType cannot target
                        // Nullable<T>; an int? property receives an int.
                        Type wTipo = Nullable.GetUnderlyingType(wProp.PropertyType) ?? wProp.PropertyType;
                        object wValor = wDR.GetValue(i);
                        // Strings lose trailing blanks, as in the row classes' CField.
                        wProp.SetValue(wFila, wTipo == typeof(string) ? Convert.ToString(wValor, CultureInfo.InvariantCulture).TrimEnd() : Convert.ChangeType(wValor, wTipo, CultureInfo.InvariantCulture));
                    }
                    wFilas.Add(wFila);
                }
            }
            return wFilas;
        }

        /// <summary>
        /// " AND column = ?" for each column (alias.name) whose property of the same name in the
        /// filter has a value (not null nor ""); the values are added to pValores.
        /// </summary>
        private static string Filtro(object pFiltro, List<object> pValores, params string[] pColumnas)
        {
            string wWhere = "";
            if (pFiltro == null) return wWhere;
            foreach (string wColumna in pColumnas)
            {
                // The part after the alias dot names the property: "c.codigo" looks up codigo.
                // With no dot, IndexOf is -1 and the whole name is used. A missing property leaves
                // wProp null and the next line throws.
                PropertyInfo wProp = pFiltro.GetType().GetProperty(wColumna.Substring(wColumna.IndexOf('.') + 1), BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                object wValor = wProp.GetValue(pFiltro);
                // Only null and "" are skipped, so a non-nullable value-type property always adds
                // a condition, even at 0 or false.
                if (wValor == null || "".Equals(wValor)) continue;
                wWhere += " AND " + wColumna + " = ?";
                pValores.Add(wValor);
            }
            return wWhere;
        }

        /// <summary>"column IN (?, ...)" with the values added to pValores.</summary>
        private static string En(string pColumna, List<string> pLista, List<object> pValores)
        {
            pValores.AddRange(pLista);
            // Example: ["A", "B"] gives "empresa IN (?, ?)" with A and B appended in that order.
            return pColumna + " IN (" + String.Join(", ", pLista.Select(v => "?")) + ")";
        }

        #endregion
    }
}
