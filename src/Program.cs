using System;
using System.Collections.Generic;
using System.Linq;
using DALDataObjectEspecificos;
using DALDataObject;
using DBClases;
using System.Reflection;
using Utils;
using ConnectionUtils;
using PSIGContracts;
using PSIGContractsNull;

namespace DotNet
{
    public class DatosEntidades : TablasDotNet
    {
        private DALDatosEntidades DALDatos;
        private DALFactura DalFactura;

        public DatosEntidades(TipoBD pTipoBD)
        {
            this.DALDatos = new DALDatosEntidades(pTipoBD);
            this.DalFactura = new DALFactura();
        }

        #region Datos Entidades

        public List<string> GetFiltrosEntidad(EntidadPaginar pEntidad)
        {
            List<string> wLista = new List<string>();

            switch (pEntidad)
            {
                case EntidadPaginar.rubros:
                    //para cuenta auxiliar
                    wLista.Add("rubro");
                    wLista.Add("nombre");
                    wLista.Add("moneda");
                    wLista.Add("apertura");
                    break;
                case EntidadPaginar.codigos:
                    //para codigos
                    wLista.Add("codigo");
                    wLista.Add("nombre");
                    wLista.Add("cedula");
                    wLista.Add("razonsoc");
                    break;
                case EntidadPaginar.bases:
                    //para bases
                    wLista.Add("base");
                    wLista.Add("nombre");
                    wLista.Add("formula");
                    break;
                case EntidadPaginar.articulos:
                    //para articulos
                    wLista.Add("articulo");
                    wLista.Add("nombre");
                    wLista.Add("familia");
                    break;
                case EntidadPaginar.familias:
                    //para familias
                    wLista.Add("familia");
                    break;
                case EntidadPaginar.estadisticas:
                    //para analisis_estad
                    wLista.Add("analisis");
                    wLista.Add("nombre");
                    break;
                case EntidadPaginar.monedas:
                    //para monedas
                    wLista.Add("moneda");
                    break;
                case EntidadPaginar.unidades:
                case EntidadPaginar.articulos_unids:
                    //para parTkv_unm
                    wLista.Add("unidad");
                    break;
                case EntidadPaginar.estadosStock:
                    //para parstk_est
                    wLista.Add("estado");
                    break;
                case EntidadPaginar.depositos:
                    //para parstk_dep
                    wLista.Add("codigo");
                    break;
                case EntidadPaginar.lista_precios:
                    //para lista_precios
                    wLista.Add("lista");
                    wLista.Add("articulo");
                    break;
                case EntidadPaginar.articulo_precio:
                    //para lista_precios
                    wLista.Add("lista");
                    break;
                case EntidadPaginar.documentos:
                    wLista.Add("documento");
                    break;
                case EntidadPaginar.listaArticulo:
                    wLista.Add("lista");
                    break;
                case EntidadPaginar.articuloProveedor_Codigos:
                    wLista.Add("proveedor");
                    break;
                case EntidadPaginar.articuloProveedor_Articulos:
                    wLista.Add("proveedor");
                    break;
                case EntidadPaginar.dia:
                    wLista.Add("numero");
                    break;
                case EntidadPaginar.vistas:
                    wLista.Add("vista");
                    wLista.Add("nombrevista");
                    break;
                case EntidadPaginar.codigos_por_cuenta:
                    //para codigos
                    wLista.Add("Codigo");
                    wLista.Add("Nombre");
                    wLista.Add("Cedula");
                    wLista.Add("RazonSoc");
                    break;
                case EntidadPaginar.cuentaauxiliar:
                    wLista.Add("tipo");
                    wLista.Add("nombre");
                    wLista.Add("abreviacion");
                    break;
            }

            return wLista;
        }

        public List<string> GetDatosObtener(EntidadPaginar pEntidad, ConnectionClass pConnectionClass, string pEmpresa, bool pEsLocal)
        {
            List<string> wLista = new List<string>();

            switch (pEntidad)
            {
                case EntidadPaginar.rubros:
                    //para cuenta auxiliar
                    wLista.Add("nombre");
                    wLista.Add("rubro");
                    wLista.Add("moneda");
                    wLista.Add("tieneapertura");
                    wLista.Add("cuentaauxiliar");
                    wLista.Add("tienefechavalor");
                    break;
                case EntidadPaginar.codigos:
                    //para codigos
                    wLista.Add("codigo");
                    wLista.Add("nombre");
                    wLista.Add("cedula");
                    wLista.Add("fechanac");
                    wLista.Add("fechaalta");
                    wLista.Add("sexo");
                    wLista.Add("ecivil");
                    wLista.Add("razonsoc");
                    wLista.Add("direccion");
                    wLista.Add("localidad");
                    wLista.Add("depart");
                    wLista.Add("pais");
                    wLista.Add("telefono");
                    wLista.Add("email");
                    wLista.Add("fax");
                    wLista.Add("cpostal");
                    wLista.Add("mcredito");
                    wLista.Add("tcredito");
                    wLista.Add("tolcredito");
                    wLista.Add("contacto1");
                    wLista.Add("contacto2");
                    wLista.Add("formapago");
                    wLista.Add("lista");
                    wLista.Add("vendedor");
                    wLista.Add("exento");
                    wLista.Add("exentoiadic");
                    wLista.Add("comision");
                    wLista.Add("ruc");
                    wLista.Add("dto1");
                    wLista.Add("dto2");
                    wLista.Add("dto3");
                    wLista.Add("dtoglobal");
                    wLista.Add("habilitado");
                    wLista.Add("mfactura");
                    wLista.Add("tiva");
                    wLista.Add("timp");
                    wLista.Add("obs1");
                    wLista.Add("obs2");
                    if (this.DALDatos.ExisteTRuc(pConnectionClass.OdbcConn))
                    {
                        wLista.Add("truc");
                    }
                    wLista.Add("datos adicionales");
                    wLista.Add("objeto");

                    //DATOS CODIFICABLES Y VÍNCULOS ADICIONALES
                    List<DBCodigos_Cfg> wAtributos01 = this.DALDatos.GetAtributosCodificablesCodigo(pConnectionClass, pEmpresa, pEsLocal);
                    int i = 1;
                    foreach (DBCodigos_Cfg wAtributo in wAtributos01)
                    {
                        if (!String.IsNullOrEmpty(wAtributo.Texto.StrValue))
                        {
                            wLista.Add("Atributo Codificable " + i + " " + wAtributo.Texto.StrValue);
                        }
                        i++;
                    }

                    List<DBParam_Adic_Codigos> wVinculos01 = this.DALDatos.GetVinculosAdicionalesCodigo(pConnectionClass, pEmpresa, pEsLocal);
                    i = 1;
                    foreach (DBParam_Adic_Codigos wVinculo in wVinculos01)
                    {
                        if (!String.IsNullOrEmpty(wVinculo.litadicional.StrValue))
                        {
                            wLista.Add("Vínculo Adicional " + i + " " + wVinculo.litadicional.StrValue);
                        }
                        i++;
                    }
                    break;
                case EntidadPaginar.bases:
                    //para bases
                    wLista.Add("nombre");
                    wLista.Add("base");
                    wLista.Add("formula");
                    wLista.Add("tipo");
                    break;
                case EntidadPaginar.articulos:
                    //para articulos
                    wLista.Add("articulo");
                    wLista.Add("nombre");
                    wLista.Add("claveauxiliar");
                    wLista.Add("activo");
                    wLista.Add("unidad principal");
                    wLista.Add("familiaCompleta");
                    wLista.Add("familia");
                    wLista.Add("grupo");
                    wLista.Add("subgrupo");
                    wLista.Add("agrupar");
                    wLista.Add("atributos");
                    wLista.Add("ubicacion");
                    wLista.Add("partida");
                    wLista.Add("fechavto");
                    wLista.Add("abc");
                    wLista.Add("zafra");
                    wLista.Add("porc1");
                    wLista.Add("porc2");
                    wLista.Add("ctrlstock");
                    wLista.Add("datos adicionales");
                    wLista.Add("codigobarras");
                    wLista.Add("grar");
                    wLista.Add("nombreext");
                    wLista.Add("serie");
                    wLista.Add("tipovar");
                    wLista.Add("1º unidad secundaria");
                    wLista.Add("1º factor de conversion");
                    wLista.Add("1º cantidad de decimales");
                    wLista.Add("2º unidad secundaria");
                    wLista.Add("2º factor de conversion");
                    wLista.Add("2º cantidad de decimales");
                    wLista.Add("3º unidad secundaria");
                    wLista.Add("3º factor de conversion");
                    wLista.Add("3º cantidad de decimales");
                    wLista.Add("4º unidad secundaria");
                    wLista.Add("4º factor de conversion");
                    wLista.Add("4º cantidad de decimales");
                    wLista.Add("5º unidad secundaria");
                    wLista.Add("5º factor de conversion");
                    wLista.Add("5º cantidad de decimales");
                    wLista.Add("6º unidad secundaria");
                    wLista.Add("6º factor de conversion");
                    wLista.Add("6º cantidad de decimales");
                    wLista.Add("7º unidad secundaria");
                    wLista.Add("7º factor de conversion");
                    wLista.Add("7º cantidad de decimales");
                    wLista.Add("8º unidad secundaria");
                    wLista.Add("8º factor de conversion");
                    wLista.Add("8º cantidad de decimales");
                    wLista.Add("9º unidad secundaria");
                    wLista.Add("9º factor de conversion");
                    wLista.Add("9º cantidad de decimales");

                    //DATOS CODIFICABLES Y VÍNCULOS ADICIONALES
                    List<DBParstk_Atributos> wAtributos02 = this.DALDatos.GetAtributosCodificablesArticulo(pConnectionClass, pEmpresa, pEsLocal);
                    i = 1;
                    foreach (DBParstk_Atributos wAtributo in wAtributos02)
                    {
                        if (!String.IsNullOrEmpty(wAtributo.LiteAtrib.StrValue))
                        {
                            wLista.Add("Atributo Codificable " + i + " " + wAtributo.LiteAtrib.StrValue);
                        }
                        i++;
                    }

                    List<DBParstk_Adic> wVinculos02 = this.DALDatos.GetVinculosAdicionalesArticulo(pConnectionClass, pEmpresa, pEsLocal);
                    i = 1;
                    foreach (DBParstk_Adic wVinculo in wVinculos02)
                    {
                        if (!String.IsNullOrEmpty(wVinculo.LiteAdic.StrValue))
                        {
                            wLista.Add("Vínculo Adicional " + i + " " + wVinculo.LiteAdic.StrValue);
                        }
                        i++;
                    }
                    break;
                case EntidadPaginar.familias:
                    //para familias
                    wLista.Add("nombre");
                    wLista.Add("familia");
                    wLista.Add("unidad");
                    break;
                case EntidadPaginar.estadisticas:
                    //para analisis_estad
                    wLista.Add("nombre");
                    wLista.Add("tienecantidad");
                    wLista.Add("tienemn");
                    wLista.Add("tienetr");
                    wLista.Add("analisis");
                    break;
                case EntidadPaginar.monedas:
                    //para monedas
                    wLista.Add("nombre");
                    wLista.Add("redondeo");
                    wLista.Add("monBCU");
                    wLista.Add("moneda");
                    wLista.Add("decimales");
                    break;
                case EntidadPaginar.empresa:
                    wLista.Add("nombre");
                    wLista.Add("fechaultimaactualizacion");
                    wLista.Add("version");
                    if (pConnectionClass.TipoBaseDatos == TipoBD.jetDFS || pConnectionClass.TipoBaseDatos == TipoBD.jetSR2)
                    {
                        wLista.Add("directorioDatos");
                        wLista.Add("catalogoDatos");
                    }
                    break;
                case EntidadPaginar.ejercicio:
                    wLista.Add("fin");
                    wLista.Add("comienzo");
                    break;
                case EntidadPaginar.cuentaauxiliar:
                    wLista.Add("tipo");
                    wLista.Add("nombre");
                    wLista.Add("abreviacion");
                    break;
            }

            return wLista;
        }

        public EntidadPaginar GetEntidadPaginarFromString(string pEntidad)
        {
            EntidadPaginar wEntidad = EntidadPaginar.codigos;

            switch (pEntidad)
            {
                case "articulos":
                    wEntidad = EntidadPaginar.articulos;
                    break;
                case "bases":
                    wEntidad = EntidadPaginar.bases;
                    break;
                case "familias":
                    wEntidad = EntidadPaginar.familias;
                    break;
                case "rubros":
                    wEntidad = EntidadPaginar.rubros;
                    break;
                case "monedas":
                    wEntidad = EntidadPaginar.monedas;
                    break;
                case "empresa":
                    wEntidad = EntidadPaginar.empresa;
                    break;
                case "ejercicio":
                    wEntidad = EntidadPaginar.ejercicio;
                    break;
                case "estadosStock"://nombreTabla
                    wEntidad = EntidadPaginar.estadosStock;
                    break;
                case "depositos"://nombreTabla
                    wEntidad = EntidadPaginar.depositos;
                    break;
                case "lista_precios":
                    wEntidad = EntidadPaginar.lista_precios;
                    break;
                case "articulo_precio":
                    wEntidad = EntidadPaginar.articulo_precio;
                    break;
                case "documentos":
                    wEntidad = EntidadPaginar.documentos;
                    break;
                case "estadisticas":
                    wEntidad = EntidadPaginar.estadisticas;
                    break;
                case "listaArticulo":
                    wEntidad = EntidadPaginar.listaArticulo;
                    break;
                case "articuloProveedor_Codigos":
                    wEntidad = EntidadPaginar.articuloProveedor_Codigos;
                    break;
                case "articuloProveedor_Articulos":
                    wEntidad = EntidadPaginar.articuloProveedor_Articulos;
                    break;
                case "unidades"://nombreTabla
                    wEntidad = EntidadPaginar.unidades;
                    break;
                case "articulos_unids"://nombreTabla
                    wEntidad = EntidadPaginar.articulos_unids;
                    break;
                case "dia":
                    wEntidad = EntidadPaginar.dia;
                    break;
                case "vistas":
                    wEntidad = EntidadPaginar.vistas;
                    break;
                case "codigos_por_cuenta":
                    wEntidad = EntidadPaginar.codigos_por_cuenta;
                    break;
                case "cuentaauxiliar":
                    wEntidad = EntidadPaginar.cuentaauxiliar;
                    break;
            }

            return wEntidad;
        }

        #endregion

        #region ART-172 - ART-173 - APIWEB: Unidades múltiples en Articulos

        public List<DatoArticuloUnidades> GetArticulosUnidades(string pArticulo, ConnectionClass pConnectionClass)
        {
            DALDatosEntidades wDALDatosEntidades = new DALDatosEntidades(pConnectionClass.TipoBaseDatos);
            DatoArticuloUnidades wDatoArticulo = new DatoArticuloUnidades();
            wDatoArticulo.Articulo = pArticulo;
            return wDALDatosEntidades.GetArticulosUnidades(wDatoArticulo, pConnectionClass);
        }

        #endregion

        #region 80451: Microservicios - NET - GET/Datos/Entidades/{*} - GetDato* (DatA): EntidadesController

        public ResponseDatoEntidad DatoLisPre(string pLista, string pAtributo, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            ResponseDatoEntidad wResponse = new ResponseDatoEntidad();
            string wValue = "";
            string wType = "";
            bool wPuedeVer = true;

            DBLista_Precios wLisPre = this.DALDatos.GetLisPre(pLista, pConnectionClass, pDatosLlamada, ref wPuedeVer);
            if (!wPuedeVer)
            {
                throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pLista);
            }
            CCustomField wField = wLisPre.Properties.Find(p => p != null && p.FieldName.ToLowerInvariant().Equals(pAtributo.ToLowerInvariant()));
            if (wField == null)
                throw new System.Exception("No existe el campo " + pAtributo + ".");

            #region Con getProperty en vez de ToString

            Type propType = wField.PropertyType;
            wType = wField.PropertyType.Name;
            if (propType == typeof(DateTime))
                wValue = ((DateTime)wField.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, wField, null)).ToString("dd/MM/yyyy");
            else
                wValue = wField.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, wField, null).ToString();

            #endregion

            wResponse.ResponseValue = wValue;
            wResponse.ResponseType = wType;
            return wResponse;
        }

        public ResponseDatoEntidad DatoRubro(string pRubro, string pAtributo, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            ResponseDatoEntidad wResponse = new ResponseDatoEntidad();
            string wValue = "";
            string wType = "";
            bool wPuedeVer = true;

            DBRubro wRubro = this.DALDatos.GetRubro(pRubro, pConnectionClass, pDatosLlamada, ref wPuedeVer);
            if (!wPuedeVer)
            {
                throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pRubro);
            }
            if (pAtributo.ToLowerInvariant().Equals("cuentaauxiliar"))
            {
                wValue = wRubro.Tipo.Value;
                wType = typeof(System.String).Name;
            }
            else if (pAtributo.ToLowerInvariant().Equals("tieneapertura"))
            {
                wValue = wRubro.Apertura.Value;
                wType = typeof(System.String).Name;
            }
            else
            {
                CCustomField wField = wRubro.Properties.Find(p => p != null && p.FieldName.ToLowerInvariant().Equals(pAtributo.ToLowerInvariant()));
                if (wField == null)
                    throw new System.Exception("No existe el campo " + pAtributo + ".");

                #region Con getProperty en vez de ToString

                Type propType = wField.PropertyType;
                wType = wField.PropertyType.Name;
                if (propType == typeof(DateTime))
                    wValue = ((DateTime)wField.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, wField, null)).ToString("dd/MM/yyyy");
                else
                    wValue = wField.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, wField, null).ToString();

                #endregion
            }

            wResponse.ResponseValue = wValue;
            wResponse.ResponseType = wType;
            return wResponse;
        }

        public ResponseDatoEntidad DatoRubroVista(string pRubro, string pAtributo, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            ResponseDatoEntidad wResponse = new ResponseDatoEntidad();
            string wValue = "";
            string wType = "";
            bool wPuedeVer = true;

            DBPlan_de_Cuentas_Vistas wRubro = this.DALDatos.GetRubroVista(pRubro, pConnectionClass, pDatosLlamada, ref wPuedeVer);
            if (!wPuedeVer)
            {
                throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pRubro);
            }
            CCustomField wField = wRubro.Properties.Find(p => p != null && p.FieldName.ToLowerInvariant().Equals(pAtributo.ToLowerInvariant()));
            if (wField == null)
                throw new System.Exception("No existe el campo " + pAtributo + ".");

            #region Con getProperty en vez de ToString

            Type propType = wField.PropertyType;
            wType = wField.PropertyType.Name;
            if (propType == typeof(DateTime))
                wValue = ((DateTime)wField.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, wField, null)).ToString("dd/MM/yyyy");
            else
                wValue = wField.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, wField, null).ToString();

            #endregion

            wResponse.ResponseValue = wValue;
            wResponse.ResponseType = wType;
            return wResponse;
        }

        public ResponseDatoEntidad DatoCodigo(string pCodigo, string pPosicion, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            try
            {
                ResponseDatoEntidad wResponse = new ResponseDatoEntidad();
                string wValue = "";
                string wType = "";
                bool wPuedeVer = true;

                DBCodigo wCodigo = this.DALDatos.GetCodigo(pCodigo, pConnectionClass, pDatosLlamada, ref wPuedeVer);
                if (!wPuedeVer)
                {
                    throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pCodigo);
                }
                #region POSICIONES ESPECIALES


                if (pPosicion.ToLowerInvariant().Contains("atributo") || pPosicion.ToLowerInvariant().Contains("atribcod"))
                {
                    //ATRIBUTOS DE LOS CODIGOS
                    string wNumero = "";
                    foreach (char c in pPosicion.SkipWhile(i => !Char.IsDigit(i)))
                    {
                        if (c == ' ')
                        {
                            break;
                        }
                        wNumero = wNumero + c;
                    }

                    wValue = this.DALDatos.GetAtributoCodificadoCodigo(pCodigo, Int32.Parse(wNumero), pConnectionClass, pDatosLlamada.Empresa, pDatosLlamada.EsLocalLlamada);
                    wType = typeof(System.String).Name; // => obligatoriamente string ya que los atributos son solo de tipo string por definición.
                }
                else if (pPosicion.ToLowerInvariant().Contains("vínculo") || pPosicion.ToLowerInvariant().Contains("vinculo"))
                {
                    // Vínculos
                    string wNumero = "";
                    foreach (char c in pPosicion.SkipWhile(i => !Char.IsDigit(i)))
                    {
                        if (c == ' ')
                        {
                            break;
                        }
                        wNumero = wNumero + c;
                    }
                    wValue = this.DALDatos.GetVinculoAdicionalCodigo(pCodigo, Int32.Parse(wNumero), pConnectionClass, pDatosLlamada.Empresa, pDatosLlamada.EsLocalLlamada);
                    wType = typeof(System.String).Name; // => obligatoriamente string ya que los vinculos son solo de tipo string por definición.
                }
                else if (pPosicion.ToLowerInvariant().Equals("datos adicionales"))
                {
                    //DATOS ADICIONALES
                    wValue = this.DALDatos.GetDatosAdicionalesCodigo(pCodigo, pConnectionClass);
                    wType = typeof(System.String).Name;
                }
                else if (pPosicion.ToLowerInvariant().Equals("dtoglobal"))
                {
                    //DTO GLOBAL: [DTO1] + (100-[DTO1])/100*[DTO2] + (100-[DTO1]-((100-[DTO1])/100)*[DTO2])/100*[DTO3]
                    decimal wDescuento1 = Convert.ToDecimal(DatoCodigo(pCodigo, "dto1", pConnectionClass, pDatosLlamada).ResponseValue);// => obligatoriamente double ya que los dtos pueden ser decimales por definición.
                    decimal wDescuento2 = Convert.ToDecimal(DatoCodigo(pCodigo, "dto2", pConnectionClass, pDatosLlamada).ResponseValue);
                    decimal wDescuento3 = Convert.ToDecimal(DatoCodigo(pCodigo, "dto3", pConnectionClass, pDatosLlamada).ResponseValue);
                    wValue = (wDescuento1
                           + (((100 - wDescuento1) / 100) * wDescuento2)
                           + ((100 - wDescuento1 - ((((100 - wDescuento1) / 100) * wDescuento2))) / 100 * wDescuento3)).ToString();
                    wType = typeof(System.Double).Name;
                }
                else
                #endregion
                {
                    try// => dependo de que la posición sea un campo (el campo Nombre del catalogo) que exista dentro del dataobject.
                    {
                        CCustomField wField = wCodigo.Properties.Find(p => p != null && p.FieldName.ToLowerInvariant().Equals(pPosicion.ToLowerInvariant()));
                        #region Con getProperty en vez de ToString
                        if (wField != null)
                        {
                            Type propType = wField.PropertyType;
                            wType = wField.PropertyType.Name;

                            if (propType == typeof(DateTime))
                                wValue = ((DateTime)wField.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, wField, null)).ToString("dd/MM/yyyy");
                            else
                                wValue = wField.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, wField, null).ToString();
                        }
                        else
                        {
                            wValue = null;

                        }
                        #endregion
                    }
                    catch (NullReferenceException)
                    {
                        return null;
                    }
                }

                wResponse.ResponseType = wType;
                wResponse.ResponseValue = wValue;
                return wResponse;
            }
            catch (System.Exception wEx)
            {
                throw wEx;
            }
        }

        public ResponseDatoEntidad DatoBase(string pBase, string pAtributo, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            try
            {
                ResponseDatoEntidad wResponse = new ResponseDatoEntidad();
                string wValue = "";
                string wType = "";
                bool wPuedeVer = true;

                DBBase wBase = this.DALDatos.GetBase(pBase, pConnectionClass, pDatosLlamada, ref wPuedeVer);
                if (!wPuedeVer)
                {
                    throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pBase);
                }
                CCustomField wField = wBase.Properties.Find(p => p != null && p.FieldName.ToLowerInvariant().Equals(pAtributo.ToLowerInvariant()));
                if (wField == null)
                    throw new System.Exception("No existe el campo " + pAtributo + ".");
                #region Con getProperty en vez de ToString

                Type propType = wField.PropertyType;
                wType = wField.PropertyType.Name;
                if (propType == typeof(DateTime))
                    wValue = ((DateTime)wField.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, wField, null)).ToString("dd/MM/yyyy");
                else
                    wValue = wField.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, wField, null).ToString();

                #endregion

                wResponse.ResponseValue = wValue;
                wResponse.ResponseType = wType;
                return wResponse;
            }
            catch (System.Exception wEx)
            {
                throw wEx;
            }
        }

        public ResponseDatoEntidad DatoArticulo(string pArticulo, string pAtributo, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            try
            {
                bool wPuedeVer = true;
                DBArticulo wArticulo = this.DALDatos.GetArticulo(pArticulo, pConnectionClass, pDatosLlamada, ref wPuedeVer);
                if (!wPuedeVer)
                {
                    throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pArticulo);
                }
                ResponseDatoEntidad wResponse = new ResponseDatoEntidad();
                string wValue = "";
                string wType = "";
                string wNumero = "";

                #region POSICIONES ESPECIALES

                if (pAtributo.ToLowerInvariant().Contains("codificable"))
                {
                    // ATRIBUTOS DE LOS ARTÍCULOS
                    foreach (char c in pAtributo.SkipWhile(i => !Char.IsDigit(i)))
                    {
                        if (c == ' ')
                        {
                            break;
                        }
                        wNumero = wNumero + c;
                    }

                    wValue = this.DALDatos.GetAtributoCodificadoArticulo(pArticulo, Int32.Parse(wNumero), pConnectionClass, pDatosLlamada.Empresa, pDatosLlamada.EsLocalLlamada);
                    wType = typeof(System.String).Name; // => obligatoriamente string ya que los atributos son solo de tipo string por definición.
                }
                else if (pAtributo.ToLowerInvariant().Contains("vínculo"))
                {
                    // VÍNCULOS DE LOS ARTÍCULOS
                    foreach (char c in pAtributo.SkipWhile(i => !Char.IsDigit(i)))
                    {
                        if (c == ' ')
                        {
                            break;
                        }
                        wNumero = wNumero + c;
                    }

                    wValue = this.DALDatos.GetVinculoAdicionalArticulo(pArticulo, Int32.Parse(wNumero), pConnectionClass, pDatosLlamada.Empresa, pDatosLlamada.EsLocalLlamada);
                    wType = typeof(System.String).Name; // => obligatoriamente string ya que los vinculos son solo de tipo string por definición.
                }
                else if (pAtributo.ToLowerInvariant().Equals("datos adicionales"))
                {
                    // DATOS ADICIONALES
                    wValue = this.DALDatos.GetDatosAdicionalesArticulo(pArticulo, pConnectionClass);
                    wType = typeof(System.String).Name;
                }
                else if (pAtributo.ToLowerInvariant().Equals("porc1"))
                {
                    // SOLO IVA POSIBLE
                    wValue = "I.V.A.";
                    wType = typeof(System.String).Name;
                }
                else if (pAtributo.ToLowerInvariant().Equals("porc2"))
                {
                    // PORC2 ES HARCODED A TRAVÉS DE PARAMETROS DE LA MISMA FUNCIÓN qeu SE USA EN LAS TRANSACCIONES
                    wValue = this.DalFactura.GetParamFac(pConnectionClass, pDatosLlamada.Empresa, pDatosLlamada.EsLocalLlamada).litimpadic.Value;
                    wType = typeof(System.String).Name;
                }
                else if (pAtributo.ToLowerInvariant().Contains("unidad") || pAtributo.ToLowerInvariant().Contains("factor de conversion") || pAtributo.ToLowerInvariant().Contains("cantidad de decimales"))
                {
                    // UNIDADES SECUNDARIAS
                    if (pAtributo.ToLowerInvariant().Contains("principal"))
                    {
                        wNumero = wNumero + "1";
                    }
                    else
                    {
                        foreach (char c in pAtributo.SkipWhile(i => !Char.IsDigit(i)))
                        {
                            if (c == 'º')
                            {
                                break;
                            }
                            wNumero = wNumero + c;
                        }
                    }

                    if (pAtributo.ToLowerInvariant().Contains("factor"))
                    {
                        // FACTOR DE CONVERSIÓN
                        if (pAtributo.ToLowerInvariant().Contains("principal"))
                        {
                            wValue = this.DALDatos.GetFactorConverUnidadArticulo(pArticulo, Int32.Parse(wNumero), pConnectionClass, pDatosLlamada.Empresa, pDatosLlamada.EsLocalLlamada);
                            wType = typeof(System.Double).Name; // => obligatoriamente double ya que es un numérico
                        }
                        else
                        {
                            wValue = this.DALDatos.GetFactorConverUnidadArticulo(pArticulo, Int32.Parse(wNumero) + 1, pConnectionClass, pDatosLlamada.Empresa, pDatosLlamada.EsLocalLlamada);
                            wType = typeof(System.Double).Name; // => obligatoriamente double ya que es un numérico
                        }
                    }
                    else if (pAtributo.ToLowerInvariant().Contains("decimales"))
                    {
                        // CANTIDAD DE DECIMALES
                        if (pAtributo.ToLowerInvariant().Contains("principal"))
                        {
                            wValue = this.DALDatos.GetDecimalesUnidadArticulo(pArticulo, Int32.Parse(wNumero), pConnectionClass, pDatosLlamada.Empresa, pDatosLlamada.EsLocalLlamada);
                            wType = typeof(System.Int16).Name;
                        }
                        else
                        {
                            wValue = this.DALDatos.GetDecimalesUnidadArticulo(pArticulo, Int32.Parse(wNumero) + 1, pConnectionClass, pDatosLlamada.Empresa, pDatosLlamada.EsLocalLlamada);
                            wType = typeof(System.Int16).Name;
                        }
                    }
                    else
                    {
                        // NOMBRE DE LA UNIDAD
                        if (pAtributo.ToLowerInvariant().Contains("principal"))
                        {
                            wValue = this.DALDatos.GetUnidadArticulo(pArticulo, Int32.Parse(wNumero), pConnectionClass, pDatosLlamada.Empresa, pDatosLlamada.EsLocalLlamada);
                            wType = typeof(System.String).Name;
                        }
                        else
                        {
                            wValue = this.DALDatos.GetUnidadArticulo(pArticulo, Int32.Parse(wNumero) + 1, pConnectionClass, pDatosLlamada.Empresa, pDatosLlamada.EsLocalLlamada);
                            wType = typeof(System.String).Name;
                        }
                    }
                }
                else
                #endregion
                {
                    try
                    {
                        if (pAtributo.ToLowerInvariant().Equals("agrupar"))
                        {
                            pAtributo = "lista";
                        }

                        if (wArticulo != null)
                        {
                            if (pAtributo.ToLowerInvariant().Equals("familia") || pAtributo.ToLowerInvariant().Equals("grupo") || pAtributo.ToLowerInvariant().Equals("subgrupo"))
                            {
                                FamiliaGrupoSubGrupo wLargos = ObtenerLargoFamiliaGrupoSubGrupo(pConnectionClass, pDatosLlamada.EsLocalLlamada);
                                wType = typeof(System.String).Name;
                                CCustomField wField = wArticulo.Properties.Find(p => p != null && p.FieldName.ToLowerInvariant().Equals("familia"));
                                if (pAtributo.ToLowerInvariant().Equals("familia")) { wValue = wField.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, wField, null).ToString().Substring(0, wLargos.Familia); }
                                else if (pAtributo.ToLowerInvariant().Equals("grupo")) { wValue = wField.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, wField, null).ToString().Substring(wLargos.Familia, wLargos.Grupo); }
                                else { wValue = wField.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, wField, null).ToString().Substring(wLargos.Familia + wLargos.Grupo, wLargos.SubGrupo); }
                            }
                            else
                            {
                                if (pAtributo.ToLowerInvariant().Equals("familiacompleta"))
                                {
                                    pAtributo = pAtributo.ToLowerInvariant().Replace("familiacompleta", "familia");//quito la referencia vsn para que llegue valor
                                }

                                CCustomField wField = wArticulo.Properties.Find(p => p != null && p.FieldName.ToLowerInvariant().Equals(pAtributo.ToLowerInvariant()));
                                if (wField != null)
                                {
                                    Type propType = wField.PropertyType;
                                    wType = wField.PropertyType.Name;
                                    if (propType == typeof(DateTime))
                                        wValue = ((DateTime)wField.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, wField, null)).ToString("dd/MM/yyyy");
                                    else
                                        wValue = wField.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, wField, null).ToString();

                                    if (pAtributo.ToLowerInvariant().Equals("ctrlstock"))
                                    {
                                        switch (wValue)
                                        {
                                            case "A":
                                                wValue = "Avisa y continua";
                                                break;
                                            case "E":
                                                wValue = "Exige, no continua";
                                                break;
                                            case "N":
                                                wValue = "No se controla";
                                                break;
                                        }
                                    }
                                }
                                else
                                {
                                    wValue = null;
                                }
                            }
                        }
                        else
                        {
                            throw new System.Exception("Artículo " + pArticulo + " no existe");
                        }
                    }
                    catch (NullReferenceException)
                    {
                        return null;
                    }
                }
                wResponse.ResponseValue = wValue;
                wResponse.ResponseType = wType;
                return wResponse;
            }
            catch (System.Exception wEx)
            {
                throw wEx;
            }
        }

        public ResponseDatoEntidad DatoFamilia(string pFamilia, string pAtributo, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            try
            {
                bool wPuedeVer = true;
                DBFamilia wFamilia = this.DALDatos.GetFamilia(pFamilia, pConnectionClass, pDatosLlamada, ref wPuedeVer);
                if (!wPuedeVer)
                {
                    throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pFamilia);
                }
                ResponseDatoEntidad wResponse = new ResponseDatoEntidad();
                string wValue = "";
                string wType = "";
                CCustomField wField = wFamilia.Properties.Find(p => p != null && p.FieldName.ToLowerInvariant().Equals(pAtributo.ToLowerInvariant()));
                if (wField == null)
                    throw new System.Exception("No existe el campo " + pAtributo + ".");

                #region Con getProperty en vez de ToString

                Type propType = wField.PropertyType;
                wType = wField.PropertyType.Name;
                if (propType == typeof(DateTime))
                    wValue = ((DateTime)wField.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, wField, null)).ToString("dd/MM/yyyy");
                else
                    wValue = wField.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, wField, null).ToString();

                #endregion
                wResponse.ResponseType = wType;
                wResponse.ResponseValue = wValue;
                return wResponse;
            }
            catch (System.Exception wEx)
            {
                throw wEx;
            }
        }

        public ResponseDatoEntidad DatoParamDoc(string pTipoDoc, string pAtributo, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            try
            {
                bool wPuedeVer = true;
                DBParamDoc wParamDoc = this.DALDatos.GetParamDoc(pTipoDoc, pConnectionClass, pDatosLlamada, ref wPuedeVer);
                if (!wPuedeVer)
                {
                    throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pTipoDoc);
                }
                ResponseDatoEntidad wResponse = new ResponseDatoEntidad();
                string wValue = "";
                string wType = "";
                CCustomField wField = wParamDoc.Properties.Find(p => p != null && p.FieldName.ToLowerInvariant().Equals(pAtributo.ToLowerInvariant()));
                if (wField == null)
                    throw new System.Exception("No existe el campo " + pAtributo + ".");

                #region Con getProperty en vez de ToString

                Type propType = wField.PropertyType;
                wType = wField.PropertyType.Name;
                if (propType == typeof(DateTime))
                    wValue = ((DateTime)wField.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, wField, null)).ToString("dd/MM/yyyy");
                else
                    wValue = wField.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, wField, null).ToString();

                #endregion
                wResponse.ResponseType = wType;
                wResponse.ResponseValue = wValue;
                return wResponse;
            }
            catch (System.Exception wEx)
            {
                throw wEx;
            }
        }

        public ResponseDatoEntidad DatoCuentaAuxiliar(string pCuentaAuxiliar, string pAtributo, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            try
            {
                bool wPuedeVer = true;
                DBCuentas_Auxiliares wCuentaAux = this.DALDatos.GetCuentaAuxiliar(pCuentaAuxiliar, pConnectionClass, pDatosLlamada, ref wPuedeVer);
                if (!wPuedeVer)
                {
                    throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pCuentaAuxiliar);
                }
                ResponseDatoEntidad wResponse = new ResponseDatoEntidad();
                string wValue = "";
                string wType = "";
                CCustomField wField = wCuentaAux.Properties.Find(p => p != null && p.FieldName.ToLowerInvariant().Equals(pAtributo.ToLowerInvariant()));
                if (wField == null)
                    throw new System.Exception("No existe el campo " + pAtributo + ".");

                #region Con getProperty en vez de ToString

                Type propType = wField.PropertyType;
                wType = wField.PropertyType.Name;
                if (propType == typeof(DateTime))
                    wValue = ((DateTime)wField.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, wField, null)).ToString("dd/MM/yyyy");
                else
                    wValue = wField.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, wField, null).ToString();

                #endregion
                wResponse.ResponseType = wType;
                wResponse.ResponseValue = wValue;
                return wResponse;
            }
            catch (System.Exception wEx)
            {
                throw wEx;
            }
        }

        public ResponseDatoEntidad DatoEstadistica(string pEstadistica, string pAtributo, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            try
            {
                bool wPuedeVer = true;
                DBAnalisis_Estad wEstadistica = this.DALDatos.GetEstadistica(pEstadistica, pConnectionClass, pDatosLlamada, ref wPuedeVer);
                if (!wPuedeVer)
                {
                    throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pEstadistica);
                }
                ResponseDatoEntidad wResponse = new ResponseDatoEntidad();
                string wValue = "";
                string wType = "";
                CCustomField wField = wEstadistica.Properties.Find(p => p != null && p.FieldName.ToLowerInvariant().Equals(pAtributo.ToLowerInvariant().Replace("tienemn", "impmn").Replace("tienetr", "imptr").Replace("tienecantidad", "cantidad")));
                if (wField == null)
                    throw new System.Exception("No existe el campo " + pAtributo + ".");

                #region Con getProperty en vez de ToString

                Type propType = wField.PropertyType;
                wType = wField.PropertyType.Name;
                if (propType == typeof(DateTime))
                    wValue = ((DateTime)wField.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, wField, null)).ToString("dd/MM/yyyy");
                else
                    wValue = wField.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, wField, null).ToString();

                #endregion
                wResponse.ResponseType = wType;
                wResponse.ResponseValue = wValue;
                return wResponse;
            }
            catch (System.Exception wEx)
            {
                throw wEx;
            }
        }

        public ResponseDatoEntidad DatoEmpresa(string pAtributo, ConnectionClass pConnectionClass, string pEmpresa, bool pEsLocal)
        {
            try
            {
                DBParam_Sistema wParametrosSistema = this.DALDatos.GetParamSistema(pConnectionClass, pEmpresa, pEsLocal);
                ResponseDatoEntidad wResponse = new ResponseDatoEntidad();
                string wValue = "";
                string wType = "";
                switch (pAtributo)
                {
                    case "nombre":
                        wValue = wParametrosSistema.Cliente.Value;
                        wType = typeof(string).Name;
                        break;
                    case "version":
                        wValue = Util.GetStringFromTipoBD(this.DALDatos.GetTipoBD(pConnectionClass, pEmpresa, pEsLocal));
                        wType = typeof(string).Name;
                        break;
                    case "directorioDatos":
                        if (pConnectionClass.TipoBaseDatos == TipoBD.jetDFS || pConnectionClass.TipoBaseDatos == TipoBD.jetSR2)
                        {
                            string wPathYArchivoPsig6 = Util.GetDirCatalogoODBCDataSource(Util.GetDNSFromConnectionString(pConnectionClass.OdbcConn.ConnectionString, pConnectionClass.TipoBaseDatos, pEmpresa));
                            int wPosUltimaBarra = wPathYArchivoPsig6.LastIndexOf(@"\");
                            wValue = wPathYArchivoPsig6.Substring(0, wPosUltimaBarra);
                            wType = typeof(string).Name;
                        }
                        break;
                    case "catalogoDatos":
                        if (pConnectionClass.TipoBaseDatos == TipoBD.jetDFS || pConnectionClass.TipoBaseDatos == TipoBD.jetSR2)
                        {
                            wValue = Util.GetDirCatalogoODBCDataSource(Util.GetDNSFromConnectionString(pConnectionClass.OdbcConn.ConnectionString, pConnectionClass.TipoBaseDatos, pEmpresa));
                            wType = typeof(string).Name;
                        }
                        break;
                    case "fechaultimaactualizacion":
                        wValue = this.DALDatos.GetParamControl(pConnectionClass, pEmpresa, pEsLocal).UltimaAct.Value.ToString("dd/MM/yyyy");
                        wType = typeof(DateTime).Name;
                        break;
                    default:
                        throw new System.Exception("No existe el campo " + pAtributo + ".");
                }
                wResponse.ResponseValue = wValue;
                wResponse.ResponseType = wType;
                return wResponse;
            }
            catch (System.Exception wEx)
            {
                throw wEx;
            }
        }

        public ResponseDatoEntidad DatoParamSistema(string pAtributo, ConnectionClass pConnectionClass, string pEmpresa, bool pEsLocal)
        {
            string wValue = "";
            string wType = "";

            ResponseDatoEntidad wResponse = new ResponseDatoEntidad();
            DBParam_Sistema wParametrosSistema = this.DALDatos.GetParamSistema(pConnectionClass, pEmpresa, pEsLocal);
            CCustomField wField = wParametrosSistema.Properties.Find(p => p != null && p.FieldName.ToLowerInvariant().Equals(pAtributo.ToLowerInvariant()));
            if (wField == null)
                throw new System.Exception("No existe el campo " + pAtributo + ".");
            #region Con getProperty en vez de ToString

            Type propType = wField.PropertyType;
            wType = wField.PropertyType.Name;
            if (propType == typeof(DateTime))
                wValue = ((DateTime)wField.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, wField, null)).ToString("dd/MM/yyyy");
            else
                wValue = wField.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, wField, null).ToString();

            #endregion

            wResponse.ResponseValue = wValue;
            wResponse.ResponseType = wType;
            return wResponse;
        }

        public ResponseDatoEntidad DatoEjercicio(DateTime pFecha, int pDelta, string pAtributo, ConnectionClass pConnectionClass)
        {
            DALSaldosContables wDALSaldosPor = new DALSaldosContables(pConnectionClass.TipoBaseDatos);
            ResponseDatoEntidad wResponse = new ResponseDatoEntidad();
            string wValue = "";
            string wType = "";
            DateTime wFecha;
            if (pAtributo.Equals("fin"))
            {
                wFecha = wDALSaldosPor.GetFechaUltimaActualizacion(true, pFecha, pDelta, pConnectionClass);
                wFecha = wFecha.AddYears(1);
                wFecha = wFecha.AddDays(-1);
                wValue = wFecha.ToString("dd/MM/yyyy");
                wType = typeof(DateTime).Name;
            }
            else if (pAtributo.Equals("comienzo"))
            {
                wFecha = wDALSaldosPor.GetFechaUltimaActualizacion(true, pFecha, pDelta, pConnectionClass);
                wValue = wFecha.ToString("dd/MM/yyyy");
                wType = typeof(DateTime).Name;
            }
            wResponse.ResponseType = wType;
            wResponse.ResponseValue = wValue;
            return wResponse;
        }

        private double GetDecimalesMoneda(DBMoneda pMoneda)
        {
            double n = pMoneda.Redondeo.Value;
            double wResult = 0;
            if (n > 10)
            {
                n = 1 / n;
            }
            while (n < 1)
            {
                wResult++;
                n = n * 10;
            }
            if (n > 1)
            {
                wResult = 0 - wResult;
                if (n > 1)
                {
                    wResult++;
                }
            }
            return wResult;
        }

        private double GetPrecisionTC(DBMoneda pMoneda)
        {
            double wResult = 1;
            double wAux = Math.Abs(GetDecimalesMoneda(pMoneda));
            for (; wAux > 0; wAux--)
            {
                wResult = wResult / 10;
            }
            if (wAux < 0)
            {
                wResult = 1 / wResult;
            }
            return wResult;
        }

        public ResponseDatoEntidad DatoMoneda(string pMoneda, string pAtributo, ConnectionClass pConnectionClass, DatosLlamada pDatosLlamada)
        {
            try
            {
                bool wPuedeVer = true;
                DBMoneda wMoneda = this.DALDatos.GetMoneda(pMoneda, pConnectionClass, pDatosLlamada, ref wPuedeVer);
                if (!wPuedeVer)
                {
                    throw new PermisoException("El Usuario " + pDatosLlamada.Usuario + " no tiene permiso sobre " + pMoneda);
                }
                ResponseDatoEntidad wResponse = new ResponseDatoEntidad();
                string wValue = "";
                string wType = "";
                if (pAtributo.Equals("monBCU"))
                {
                    pAtributo = "tipocambio";
                }
                if (pAtributo.Equals("decimales"))
                {
                    wResponse.ResponseValue = GetDecimalesMoneda(wMoneda).ToString();
                    wResponse.ResponseType = typeof(System.Double).Name;
                    return wResponse;
                }
                CCustomField wField = wMoneda.Properties.Find(p => p != null && p.FieldName.ToLowerInvariant().Equals(pAtributo.ToLowerInvariant()));
                if (wField == null)
                    throw new System.Exception("No existe el campo " + pAtributo + ".");

                #region Con getProperty en vez de ToString

                Type propType = wField.PropertyType;
                wType = wField.PropertyType.Name;
                if (propType == typeof(DateTime))
                    wValue = ((DateTime)wField.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, wField, null)).ToString("dd/MM/yyyy");
                else
                    wValue = wField.GetType().InvokeMember("Value", BindingFlags.GetProperty, null, wField, null).ToString();

                #endregion

                wResponse.ResponseType = wType;
                wResponse.ResponseValue = wValue;
                return wResponse;
            }
            catch (System.Exception wEx)
            {
                throw wEx;
            }
        }
        #endregion

        #region 83321: Microservicios - NET - GET/Datos/Clientes/Vencimientos - Vencimientos() (Sp): ClientesController

        /// <summary>
        /// Dado un código (y opcionalmente, una cuenta de rubro y un documento) obtiene la cantidad de vencimentos de este que exiten en el rango de fechas definido (hasta fin de asiento).
        /// </summary>
        /// <param name="pRubro">Código a partir del cual se obtendrán los vencimientos.</param>
        /// <param name="pCodigo">Vencimiento del cpde, , pasa el cuo</param>
        /// <param name="pDocumento">Código de documento del tipo cuenta corriente.</param>
        /// <param name="pContabilidad">Modena en la qua estan los vencimientos (ME o MN).</param>
        /// <param name="pfechaDesde">Fecha para desde cuando se busca</param>
        /// <param name="pfechaHasta">Fecha hasta la cual buscar.</param>
        /// <returns></returns>
        public double Vencimientos(string pRubro, string pCodigo, string pDocumento, string pContabilidad, DateTime pfechaDesde, DateTime pfechaHasta, ConnectionClass pConnectionClass)
        {
            try
            {
                if (String.Equals(pContabilidad, "ME"))
                {
                    pContabilidad = "CONTME";
                }
                else if (String.Equals(pContabilidad, "MN"))
                {
                    pContabilidad = "CONTMN";
                }
                else
                {
                    throw new System.Exception("No existe la contabilidad " + pContabilidad + " para Vencimientos.");
                }
                return DALDatos.Vencimientos(pRubro, pCodigo, pDocumento, pContabilidad, pfechaDesde, pfechaHasta, pConnectionClass);
            }
            catch (System.Exception wEx)
            {
                throw wEx;
            }
        }
        #endregion

        #region 83548: Microservicios - NET - GET/Datos/Entidades/EmpresaCategoria - GetContactos_Empresa - LlamadaAspectos/Datos/Entidades/EntidadesController/

        /// <summary>
        /// Obtiene una lista de contactos que están definidos dentro de la categoría parametrizada.
        /// </summary>
        /// <param name="pEmpresas"></param>
        /// <param name="pCategorias"></param>
        /// <param name="pContacto"></param>
        /// <param name="pConnectionClass"></param>
        /// <returns></returns>
        public List<EmpresaCategorias> GetContactos_Empresa(string pEmpresas, string pCategorias, string pContacto, ConnectionClass pConnectionClass)
        {
            //Armo los elementos de entrda en variables locales.
            DALDatosEntidades wDALDatosEntidades = new DALDatosEntidades(pConnectionClass.TipoBaseDatos);
            List<string> wEmpresaCodigos = new List<string>();
            List<string> wCategorias = new List<string>();
            List<string> wContactoCodigos = new List<string>();

            if (!String.IsNullOrEmpty(pEmpresas))
            {
                wEmpresaCodigos = UtilStr.GetListFromString(pEmpresas, '+');
            }
            else
            {
                throw new Exception("GetContactos_Empresa requiere al menos una empresa como parametro.");

            }

            if (!String.IsNullOrEmpty(pCategorias))
            {
                wCategorias = UtilStr.GetListFromString(pCategorias, '+');
            }
            else if (!String.IsNullOrEmpty(pContacto))
            {
                throw new Exception("GetContactos_Empresa requiere una categoria, si Contacto no es nulo.");
            }

            if (!String.IsNullOrEmpty(pContacto))
            {
                wContactoCodigos = UtilStr.GetListFromString(pContacto, '+');
            }

            return wDALDatosEntidades.GetContactos_Empresa(wEmpresaCodigos, wCategorias, wContactoCodigos, pConnectionClass);

        }
        #endregion

        #region 83549: Microservicios - NET - GET/Datos/Entidades/CategoriaEmpresa - GetContactos_Categoria - LlamadaAspectos/Datos/Entidades/EntidadesController/

        /// <summary>
        /// Obtiene una empresa que tenga como contacto la categoría pasada por parámetro.
        /// </summary>
        /// <param name="pCategorias"></param>
        /// <param name="pEmpresas"></param>
        /// <param name="pConnectionClass"></param>
        /// <returns></returns>
        public List<CategoriaEmpresas> GetContactos_Categoria(string pCategorias, string pEmpresas, ConnectionClass pConnectionClass)
        {
            DALDatosEntidades wDALDatosEntidades = new DALDatosEntidades(pConnectionClass.TipoBaseDatos);
            List<string> wEmpresaCodigos = new List<string>();
            List<string> wCategoriasCodigos = new List<string>();

            if (!String.IsNullOrEmpty(pCategorias))
            {
                wCategoriasCodigos = UtilStr.GetListFromString(pCategorias, '+');
            }
            else
            {
                throw new Exception("GetContactos_Categoria requiere al menos una categoria como parametro.");
            }

            if (!String.IsNullOrEmpty(pEmpresas))
            {
                wEmpresaCodigos = UtilStr.GetListFromString(pEmpresas, '+');
            }

            return wDALDatosEntidades.GetContactos_Categoria(wCategoriasCodigos, wEmpresaCodigos, pConnectionClass);

        }
        #endregion

        #region 84056: Microservicios - NET - GET/Datos/ContactosPersonas/{pEmpresa}/{*} - GetContacto() - (SP): ContactosPersonasController

        public ContactoCompleto GetContacto(string pEmpresa, string pContacto, ConnectionClass pConnectionClass)
        {
            DALDatosEntidades wDALDatosEntidades = new DALDatosEntidades(pConnectionClass.TipoBaseDatos);
            return wDALDatosEntidades.GetContacto(pEmpresa, pContacto, pConnectionClass);

        }
        #endregion

        #region 81425: Microservicios - NET - GET/Datos/Entidades/FormaDePago/* - GetFormaPago - (SP): EntidadesController

        public List<FormaDePago> GetFormaPago(FormaDePago pFormaPago, ConnectionClass pConnectionClass)
        {
            DALDatosEntidades wDALDatosEntidades = new DALDatosEntidades(pConnectionClass.TipoBaseDatos);
            return wDALDatosEntidades.GetFormaPago(pFormaPago, pConnectionClass);

        }
        #endregion

        #region 84058: Microservicios - NET - GET/Datos/Codigos/DatoCodigo/{Codigo}/{Proyeccion}/ - GetCodigos - (Sp): DatosCodigosController

        public List<DatoCodigo> GetCodigos(DatoCodigo Codigo, DatoCodigoProyeccion Proyeccion, ConnectionClass pConnectionClass)
        {
            DALDatosEntidades wDALDatosEntidades = new DALDatosEntidades(pConnectionClass.TipoBaseDatos);

            //MARCO LA RAÍZ SEGÚN LA PROYECCIÓN
            List<string> wLista = Util.GetValoresProyeccion(Proyeccion);
            if (wLista == null)
            {
                Proyeccion.Atributos = true;
                Proyeccion.Vinculos = true;
                Proyeccion.Texto = true;
            }

            //LLAMO A LA QUERY DE CODIGOS
            List<DatoCodigo> wCodigos = wDALDatosEntidades.GetCodigos(Codigo, Proyeccion, pConnectionClass);

            //SI HAY QUE FILTRAR DATOS PORQUE SE PIDIO ALGUNO EN PARTICULAR, LOS PONGO EN UN DATAREQUEST Y LLAMO A LA FUNCIÓN PROYECTAR.
            if (wLista != null && wCodigos.Count > 0)
            {
                List<DatoCodigo> wListaProyectada = new List<DatoCodigo>();
                foreach (DatoCodigo wCodigo in wCodigos)
                {
                    DatoCodigo wRow = (DatoCodigo)Util.Proyectar(wCodigo, wLista);
                    wListaProyectada.Add(wRow);
                }
                return wListaProyectada;
            }
            else
            {
                return wCodigos;
            }
        }

        #endregion

        #region 84127: Codigos NULL - Microservicios - NET - GET/Datos/Codigos/DatoCodigoNull/{pGrupoEconomico}/{Codigo}/{Proyeccion}/ - GetCodigosNull
        public List<DatoCodigoNull> GetCodigosNull(string pGrupoEconomico, DatoCodigoNull Codigo, DatoCodigoProyeccion Proyeccion, ConnectionClass pConnectionClass)
        {
            DALDatosEntidades wDALDatosEntidades = new DALDatosEntidades(pConnectionClass.TipoBaseDatos);
            List<string> wLista = Util.GetValoresProyeccion(Proyeccion);
            if (wLista == null)
            {
                Proyeccion.Atributos = true;
                Proyeccion.Vinculos = true;
                Proyeccion.Texto = true;
                Proyeccion.Ruc = true;
            }


            //LLAMO A LA QUERY DE CODIGOS
            List<DatoCodigoNull> wCodigos = wDALDatosEntidades.GetCodigosNull(pGrupoEconomico, Codigo, Proyeccion, pConnectionClass);

            //SI HAY QUE FILTRAR DATOS PORQUE SE PIDIO ALGUNO EN PARTICULAR, LOS PONGO EN UN DATAREQUEST Y LLAMO A LA FUNCIÓN PROYECTAR.
            if (wLista != null && wCodigos.Count > 0)
            {
                List<DatoCodigoNull> wListaProyectada = new List<DatoCodigoNull>();
                foreach (DatoCodigoNull wCodigo in wCodigos)
                {
                    DatoCodigoNull wRow = (DatoCodigoNull)Util.Proyectar(wCodigo, wLista);
                    wListaProyectada.Add(wRow);
                }
                return wListaProyectada;
            }
            else
            {
                return wCodigos;
            }
        }

        #endregion

        #region 84817: Microservicios - NET - GET/Datos/Codigos/{pCuentaAuxiliar}/{Proyeccion}/ - GetCodigosFromCuentaAuxiliar - Sp DatosCodigos

        public List<DatoCodigo> GetCodigosFromCuentaAuxiliar(string CuentaAuxiliar, DatoCodigoProyeccion Proyeccion, ConnectionClass pConnectionClass)
        {
            DALDatosEntidades wDALDatosEntidades = new DALDatosEntidades(pConnectionClass.TipoBaseDatos);

            //LLAMO A LA QUERY DE CODIGOS
            List<DatoCodigo> wCodigos = wDALDatosEntidades.GetCodigosFromCuentaAuxiliar(CuentaAuxiliar, Proyeccion, pConnectionClass);

            //MARCO LA RAÍZ SEGÚN LA PROYECCIÓN
            List<string> wLista = Util.GetValoresProyeccion(Proyeccion);

            //SI HAY QUE FILTRAR DATOS PORQUE SE PIDIO ALGUNO EN PARTICULAR, LOS PONGO EN UN DATAREQUEST Y LLAMO A LA FUNCIÓN PROYECTAR.
            if (wLista != null && wCodigos.Count > 0)
            {
                List<DatoCodigo> wListaProyectada = new List<DatoCodigo>();
                foreach (DatoCodigo wCodigo in wCodigos)
                {
                    DatoCodigo wRow = (DatoCodigo)Util.Proyectar(wCodigo, wLista);
                    wListaProyectada.Add(wRow);
                }
                return wListaProyectada;
            }
            else
            {
                return wCodigos;
            }
        }
        #endregion

        #region 84818: Codigos NULL - Microservicios - NET - GET/Datos/Codigos/{pCuentaAuxiliar}/{Proyeccion}/ - GetCodigosFromCuentaAuxiliar - Sp DatosCodigos

        public List<DatoCodigoNull> GetCodigosFromCuentaAuxiliarFiltrado(string CuentaAuxiliar, DatoCodigoNull Filtro, DatoCodigoProyeccion Proyeccion, ConnectionClass pConnectionClass)
        {
            DALDatosEntidades wDALDatosEntidades = new DALDatosEntidades(pConnectionClass.TipoBaseDatos);
            //LLAMO A LA QUERY DE CODIGOS
            List<DatoCodigoNull> wCodigos = wDALDatosEntidades.GetCodigosFromCuentaAuxiliarFiltrado(CuentaAuxiliar, Filtro, Proyeccion, pConnectionClass);

            //MARCO LA RAÍZ SEGÚN LA PROYECCIÓN
            List<string> wLista = Util.GetValoresProyeccion(Proyeccion);

            //SI HAY QUE FILTRAR DATOS PORQUE SE PIDIO ALGUNO EN PARTICULAR, LOS PONGO EN UN DATAREQUEST Y LLAMO A LA FUNCIÓN PROYECTAR.
            if (wLista != null && wCodigos.Count > 0)
            {
                List<DatoCodigoNull> wListaProyectada = new List<DatoCodigoNull>();
                foreach (DatoCodigoNull wCodigo in wCodigos)
                {
                    DatoCodigoNull wRow = (DatoCodigoNull)Util.Proyectar(wCodigo, wLista);
                    wListaProyectada.Add(wRow);
                }
                return wListaProyectada;
            }
            else
            {
                return wCodigos;
            }
        }

        #endregion

        #region 84060: Microservicios - NET - GET/Datos/Codigos/DatoFamilia/{pFamilia}/{Proyeccion}/ - GetFamilas  - (SP): DatosCodigosController

        public List<DatoFamilia> GetFamilas(DatoFamilia Familia, DatoFamiliaProyeccion Proyeccion, ConnectionClass pConnectionClass)
        {
            DALDatosEntidades wDALDatosEntidades = new DALDatosEntidades(pConnectionClass.TipoBaseDatos);

            //LLAMO A LA QUERY DE CODIGOS
            List<DatoFamilia> wFamilias = wDALDatosEntidades.GetFamilias01(Familia, pConnectionClass);

            //MARCO LA RAÍZ SEGÚN LA PROYECCIÓN
            List<string> wLista = Util.GetValoresProyeccion(Proyeccion);

            //SI HAY QUE FILTRAR DATOS PORQUE SE PIDIO ALGUNO EN PARTICULAR, LOS PONGO EN UN DATAREQUEST Y LLAMO A LA FUNCIÓN PROYECTAR.
            if (wLista != null && wFamilias.Count > 0)
            {
                List<DatoFamilia> wListaProyectada = new List<DatoFamilia>();
                foreach (DatoFamilia wFamilia in wFamilias)
                {
                    DatoFamilia wRow = (DatoFamilia)Util.Proyectar(wFamilia, wLista);
                    wListaProyectada.Add(wRow);
                }
                return wListaProyectada;
            }
            else
            {
                return wFamilias;
            }
        }
        #endregion

        #region 81429: Microservicios - NET - GET/Datos/DatoFamilias/GetFamilias/{*} - ObtenerLargoFamiliaGrupoSubGrupo  - (SP): DatosFamiliasController (APIWEB)

        public FamiliaGrupoSubGrupo ObtenerLargoFamiliaGrupoSubGrupo(ConnectionClass pConnectionClass, bool pEsLocal)
        {
            DALDatosEntidades wDALDatosEntidades = new DALDatosEntidades(pConnectionClass.TipoBaseDatos);
            return wDALDatosEntidades.ObtenerLargoFamiliaGrupoSubGrupo(pConnectionClass, pEsLocal);
        }
        #endregion

        #region 84055: Microservicios - NET - GET/Datos/Codigos/DatoHorario/{pHorario}/{Proyeccion}/ - GetHorarios() (Sp): DatosHorariosController

        public List<DatoHorario> GetHorarios(DatoHorario Horario, DatoHorarioProyeccion Proyeccion, ConnectionClass pConnectionClass)
        {
            DALDatosEntidades wDALDatosEntidades = new DALDatosEntidades(pConnectionClass.TipoBaseDatos);

            //LLAMO A LA QUERY DE CODIGOS
            List<DatoHorario> wHorarios = wDALDatosEntidades.GetHorarios(Horario, pConnectionClass);

            //MARCO LA RAÍZ SEGÚN LA PROYECCIÓN
            List<string> wLista = Util.GetValoresProyeccion(Proyeccion);

            //SI HAY QUE FILTRAR DATOS PORQUE SE PIDIO ALGUNO EN PARTICULAR, LOS PONGO EN UN DATAREQUEST Y LLAMO A LA FUNCIÓN PROYECTAR.
            if (wLista != null && wHorarios.Count > 0)
            {
                List<DatoHorario> wListaProyectada = new List<DatoHorario>();
                foreach (DatoHorario wHorario in wHorarios)
                {
                    DatoHorario wRow = (DatoHorario)Util.Proyectar(wHorario, wLista);
                    wListaProyectada.Add(wRow);
                }
                return wListaProyectada;
            }
            else
            {
                return wHorarios;
            }
        }
        #endregion

        #region 84036: Microservicios - NET - GET/Datos/EntidadesDeuda/Escala/{*} - GetEscalDt() - (Sp): EntidadesDeudaController

        public List<DatoEscalDtResponse> GetEscalDtn(DatoEscalDtRequest DatoEscalDt, ConnectionClass pConnectionClass)
        {
            DALDatosEntidades wDALDatosEntidades = new DALDatosEntidades(pConnectionClass.TipoBaseDatos);
            return wDALDatosEntidades.GetEscalDtn(DatoEscalDt, pConnectionClass);
        }
        #endregion

        #region 84061: Microservicios - NET - GET/Datos/Codigos/DatoTipoCambio/{moneda}/{Proyeccion}/ - GetTipoCambio() (Sp): DatosCodigosController

        public List<DatoTipoCambio> GetTipoCambio(string Moneda, DateTime? Fecha, bool pFechaExacta, ConnectionClass pConnectionClass)
        {
            DALDatosEntidades wDALDatosEntidades = new DALDatosEntidades(pConnectionClass.TipoBaseDatos);
            if (!Fecha.HasValue)
                Fecha = DateTime.Today;
            return wDALDatosEntidades.GetTipoCambio(Moneda, (DateTime)Fecha, pFechaExacta, pConnectionClass);
        }
        #endregion

        #region 84036: Microservicios - NET - GET/Datos/Entidades/Articulo/ - GetArticulos() - (SP): EntidadesArticuloController

        public List<DatoArticulo> GetArticulos(DatoArticulo p_datoArticulo, DatoArticuloProyeccion pProyeccion, ConnectionClass pConnectionClass)
        {
            DALDatosEntidades wDALDatosEntidades = new DALDatosEntidades(pConnectionClass.TipoBaseDatos);
            return wDALDatosEntidades.GetArticulos01(p_datoArticulo, pProyeccion, pConnectionClass);
        }


        #endregion

        #region 84047: Microservicios - NET - GET/Datos/Entidades/ArticuloNull/{pGrupoEconomico}/GetArticulos - GetArticulosNull() - (Sp): EntidadesArticulosController

        public List<DatoArticuloNull> GetArticulosNull(DatoArticuloNull pDatoArticulo, DatoArticuloNullProyeccion pProyeccion, ConnectionClass pConnectionClass, bool pEsLocal)
        {
            DALDatosEntidades wDALDatosEntidades = new DALDatosEntidades(pConnectionClass.TipoBaseDatos);
            return wDALDatosEntidades.GetArticulos02(pDatoArticulo, pProyeccion, pConnectionClass, pEsLocal);
        }


        #endregion

        #region 84039: Microservicios - NET - GET/Datos/Entidades/ArticuloPrecio/GetArticuloPrecio - GetArticulosPrecio() - (Sp): EntidadesArticuloPrecioController

        public List<DatoArticuloPrecio> GetArticulosPrecio(DatoArticuloPrecio pDatoArticulo, ConnectionClass pConnectionClass, bool pEsLocal)
        {
            DALDatosEntidades wDALDatosEntidades = new DALDatosEntidades(pConnectionClass.TipoBaseDatos);
            DatoArticuloPrecioActualAnterior _pDatoArticulo = new DatoArticuloPrecioActualAnterior();
            _pDatoArticulo.Articulo = pDatoArticulo.Articulo;
            _pDatoArticulo.Lista = pDatoArticulo.Lista;
            _pDatoArticulo.Moneda = pDatoArticulo.Moneda;
            if (pDatoArticulo.Precio != 0)
                _pDatoArticulo.Precio = Convert.ToDecimal(pDatoArticulo.Precio);
            _pDatoArticulo.Unidad = pDatoArticulo.Unidad;

            List<DatoArticuloPrecioActualAnterior> _ActualAnt = wDALDatosEntidades.GetArticuloPrecio_PrecioAnt(_pDatoArticulo, pConnectionClass, pEsLocal);

            List<DatoArticuloPrecio> wListaActual = new List<DatoArticuloPrecio>();

            foreach (DatoArticuloPrecioActualAnterior _Actual in _ActualAnt)
            {
                DatoArticuloPrecio _DatoArticuloPrecio = new DatoArticuloPrecio();
                _DatoArticuloPrecio.Articulo = _Actual.Articulo;
                if (_Actual.Fecha.HasValue)
                    _DatoArticuloPrecio.Fecha = _Actual.Fecha.Value;
                else
                    _DatoArticuloPrecio.Fecha = DateTime.MinValue;
                _DatoArticuloPrecio.Lista = _Actual.Lista;
                _DatoArticuloPrecio.Moneda = _Actual.Moneda;
                _DatoArticuloPrecio.Precio = Convert.ToSingle(_Actual.Precio);
                _DatoArticuloPrecio.Unidad = _Actual.Unidad;
                wListaActual.Add(_DatoArticuloPrecio);
            }

            return wListaActual;
        }

        public List<DatoArticuloPrecioActualAnterior> GetArticulosPrecio_PrecioAnt(DatoArticuloPrecioActualAnterior pDatoArticulo, ConnectionClass pConnectionClass, bool pEsLocal)
        {
            DALDatosEntidades wDALDatosEntidades = new DALDatosEntidades(pConnectionClass.TipoBaseDatos);
            return wDALDatosEntidades.GetArticuloPrecio_PrecioAnt(pDatoArticulo, pConnectionClass, pEsLocal);
        }
        #endregion

        #region 81431: Microservicios - NET - GET/Datos/DatoArticulosAlternativos/{pArticulo}/{Proyeccion}/ - GetArticuloAlternativo  - (SP): DatosArticulosAlternativosController (APIWEB)

        public List<DatoArticuloAlternativo> GetArticuloAlternativo(string p_articulo, ConnectionClass pConnectionClass)
        {
            DALDatosEntidades wDALDatosEntidades = new DALDatosEntidades(pConnectionClass.TipoBaseDatos);
            return wDALDatosEntidades.GetArticuloAlternativo(p_articulo, pConnectionClass.OdbcConn);
        }

        #endregion

        #region 84063: Microservicios - NET - GET/Datos/Entidades/TipoVariedad/{*} - GetDatoTipoVariedad() - (SP): EntidadesTipoVariedadController

        public List<DatoTipoVariedad> GetTipoVariedad(DatoTipoVariedad pDato, ConnectionClass pConnectionClass)
        {
            DALDatosEntidades wDALDatosEntidades = new DALDatosEntidades(pConnectionClass.TipoBaseDatos);
            return wDALDatosEntidades.GetDatoTipoVariedad(pDato, pConnectionClass);
        }

        #endregion

        #region 84037: Microservicios - NET - GET/Datos/Entidades/Rubro/{pRubro}/{Proyeccion}/ - GetRubros() - (SP): EntidadesRubroController

        public List<DatoRubro> GetRubros(DatoRubro pRubro, ConnectionClass pConnectionClass)
        {
            DALDatosEntidades wDALDatosEntidades = new DALDatosEntidades(pConnectionClass.TipoBaseDatos);
            return wDALDatosEntidades.GetRubros(pRubro, pConnectionClass);
        }
        #endregion

        #region 83552: Microservicios - NET - GET/Datos/Entidades/Usuario/ - DatoUsuario

        /// <summary>
        /// Obtiene el nombre, telefono, email y mail del usuario por parámetro.
        /// </summary>
        /// <param name="pUsuario"></param>
        /// <param name="pConnectionClass"></param>
        /// <returns></returns>
        public List<DatoUsuario> GetDatoUsuario(DatoUsuario pUsuario, ConnectionClass pConnectionClass)
        {
            DALDatosEntidades wDALDatosEntidades = new DALDatosEntidades(pConnectionClass.TipoBaseDatos);
            return wDALDatosEntidades.GetDatoUsuario(pUsuario, pConnectionClass);

        }
        #endregion
    }
}
