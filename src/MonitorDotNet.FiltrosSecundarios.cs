using System;
using System.Collections.Generic;
using System.Linq;
using UtilesGenerales;
using System.Data;
using System.Data.Odbc;
using Psig6Interop;
using System.Xml;
using DBClases;
using DALDataObject;
using DALDataObjectEspecificos;
using UtilQuery;

namespace DotNet
{
    public partial class MonitorDotNet : TablasDotNet
    {
        /// <summary>
        /// At most one call receives Cliente, Vendedor, Moneda and FormaPago, so each of those
        /// filters is added once. Every present DatoAuxN adds its own condition, and Cumplimiento
        /// is passed on every call.
        /// </summary>
        private string AgregarFiltrosSecundariosConsulta(string pWhere, ref string pQuery, OdbcCommand pCommand, ConnectionUtils.ConnectionClass pConnection, XmlDocument doc)
        {
            // The command is bound to this connection here because the calls below add their
            // parameters to it.
            pCommand.Connection = pConnection.OdbcConn;
            // Int32.MaxValue makes the wait effectively unlimited for long monitor queries.
            pCommand.CommandTimeout = Int32.MaxValue;
            bool rangoConParametro = false;

            //hago estos ifs si el DatoAux no es nulo,como tenemos más de un DatoAux
            if (doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux1") != null)
            {
                // The first DatoAux found carries the shared filters. Later DatoAux entries pass
                // null for them.
                pWhere = AgregarFiltros(pWhere
                , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cliente") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cliente").InnerText : null
                , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Vendedor") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Vendedor").InnerText : null
                , (DateTime?)null
                , (DateTime?)null
                , "datoaux1"
                , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux1").InnerText //datoaux aca esta en la technical key, dice que aqui no va crypt"
                , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Moneda") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Moneda").InnerText : null
                , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/FormaPago") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/FormaPago").InnerText : null
                , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento").ChildNodes : null
                , ref pCommand, pConnection.TipoBaseDatos);
                // From here on, later DatoAux entries add only their own value plus Cumplimiento.
                rangoConParametro = true;//Paso a true una vez que filtra por si alguno de los datos
            }
            // DatoAux2 to DatoAux10 repeat the same pattern. Whichever is the first present one
            // carries the shared filters.
            if (doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux2") != null)
            {
                //Filtro DatoAux2 si no filtro por ninguno de los parametros anteriores, si no lo hago por DatoAux
                if (!rangoConParametro)
                {
                    pWhere = AgregarFiltros(pWhere
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cliente") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cliente").InnerText : null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Vendedor") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Vendedor").InnerText : null
                    , (DateTime?)null
                    , (DateTime?)null
                    , "datoaux2"
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux2").InnerText //datoaux aca esta en la technical key, dice que aqui no va crypt"
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Moneda") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Moneda").InnerText : null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/FormaPago") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/FormaPago").InnerText : null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento").ChildNodes : null
                    , ref pCommand, pConnection.TipoBaseDatos);
                    rangoConParametro = true;//Paso a true una vez que filtra por si alguno de los datos
                }
                else
                {
                    // The shared filters are null here because an earlier DatoAux already added
                    // them.
                    pWhere = AgregarFiltros(pWhere
                    , null
                    , null
                    , (DateTime?)null
                    , (DateTime?)null
                    , "datoaux2"
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux2").InnerText //datoaux aca esta en la technical key, dice que aqui no va crypt"
                    , null
                    , null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento").ChildNodes : null
                    , ref pCommand, pConnection.TipoBaseDatos);
                }
            }
            if (doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux3") != null)
            {
                //Filtro DatoAux3 si no filtro por ninguno de los parametros anteriores, si no lo hago por DatoAux
                if (!rangoConParametro)
                {
                    pWhere = AgregarFiltros(pWhere
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cliente") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cliente").InnerText : null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Vendedor") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Vendedor").InnerText : null
                    , (DateTime?)null
                    , (DateTime?)null
                    , "datoaux3"
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux3").InnerText //datoaux aca esta en la technical key, dice que aqui no va crypt"
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Moneda") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Moneda").InnerText : null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/FormaPago") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/FormaPago").InnerText : null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento").ChildNodes : null
                    , ref pCommand, pConnection.TipoBaseDatos);
                    rangoConParametro = true;//Paso a true una vez que filtra por si alguno de los datos
                }
                else
                {
                    pWhere = AgregarFiltros(pWhere
                    , null
                    , null
                    , (DateTime?)null
                    , (DateTime?)null
                    , "datoaux3"
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux3").InnerText //datoaux aca esta en la technical key, dice que aqui no va crypt"
                    , null
                    , null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento").ChildNodes : null
                    , ref pCommand, pConnection.TipoBaseDatos);
                }
            }
            if (doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux4") != null)
            {
                //Filtro DatoAux4 si no filtro por ninguno de los parametros anteriores, si no lo hago por DatoAux
                if (!rangoConParametro)
                {
                    pWhere = AgregarFiltros(pWhere
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cliente") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cliente").InnerText : null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Vendedor") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Vendedor").InnerText : null
                    , (DateTime?)null
                    , (DateTime?)null
                    , "datoaux4"
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux4").InnerText //datoaux aca esta en la technical key, dice que aqui no va crypt"
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Moneda") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Moneda").InnerText : null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/FormaPago") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/FormaPago").InnerText : null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento").ChildNodes : null
                    , ref pCommand, pConnection.TipoBaseDatos);
                    rangoConParametro = true;//Paso a true una vez que filtra por si alguno de los datos
                }
                else
                {
                    pWhere = AgregarFiltros(pWhere
                    , null
                    , null
                    , (DateTime?)null
                    , (DateTime?)null
                    , "datoaux4"
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux4").InnerText //datoaux aca esta en la technical key, dice que aqui no va crypt"
                    , null
                    , null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento").ChildNodes : null
                    , ref pCommand, pConnection.TipoBaseDatos);
                }
            }
            if (doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux5") != null)
            {
                //Filtro DatoAux5 si no filtro por ninguno de los parametros anteriores, si no lo hago por DatoAux
                if (!rangoConParametro)
                {
                    pWhere = AgregarFiltros(pWhere
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cliente") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cliente").InnerText : null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Vendedor") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Vendedor").InnerText : null
                    , (DateTime?)null
                    , (DateTime?)null
                    , "datoaux5"
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux5").InnerText //datoaux aca esta en la technical key, dice que aqui no va crypt"
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Moneda") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Moneda").InnerText : null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/FormaPago") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/FormaPago").InnerText : null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento").ChildNodes : null
                    , ref pCommand, pConnection.TipoBaseDatos);
                    rangoConParametro = true;//Paso a true una vez que filtra por si alguno de los datos
                }
                else
                {
                    pWhere = AgregarFiltros(pWhere
                    , null
                    , null
                    , (DateTime?)null
                    , (DateTime?)null
                    , "datoaux5"
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux5").InnerText //datoaux aca esta en la technical key, dice que aqui no va crypt"
                    , null
                    , null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento").ChildNodes : null
                    , ref pCommand, pConnection.TipoBaseDatos);
                }
            }
            if (doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux6") != null)
            {
                //Filtro DatoAux6 si no filtro por ninguno de los parametros anteriores, si no lo hago por DatoAux
                if (!rangoConParametro)
                {
                    pWhere = AgregarFiltros(pWhere
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cliente") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cliente").InnerText : null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Vendedor") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Vendedor").InnerText : null
                    , (DateTime?)null
                    , (DateTime?)null
                    , "datoaux6"
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux6").InnerText //datoaux aca esta en la technical key, dice que aqui no va crypt"
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Moneda") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Moneda").InnerText : null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/FormaPago") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/FormaPago").InnerText : null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento").ChildNodes : null
                    , ref pCommand, pConnection.TipoBaseDatos);
                    rangoConParametro = true;//Paso a true una vez que filtra por si alguno de los datos
                }
                else
                {
                    pWhere = AgregarFiltros(pWhere
                    , null
                    , null
                    , (DateTime?)null
                    , (DateTime?)null
                    , "datoaux6"
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux6").InnerText //datoaux aca esta en la technical key, dice que aqui no va crypt"
                    , null
                    , null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento").ChildNodes : null
                    , ref pCommand, pConnection.TipoBaseDatos);
                }
            }
            if (doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux7") != null)
            {
                //Filtro DatoAux7 si no filtro por ninguno de los parametros anteriores, si no lo hago por DatoAux
                if (!rangoConParametro)
                {
                    pWhere = AgregarFiltros(pWhere
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cliente") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cliente").InnerText : null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Vendedor") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Vendedor").InnerText : null
                    , (DateTime?)null
                    , (DateTime?)null
                    , "datoaux7"
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux7").InnerText //datoaux aca esta en la technical key, dice que aqui no va crypt"
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Moneda") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Moneda").InnerText : null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/FormaPago") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/FormaPago").InnerText : null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento").ChildNodes : null
                    , ref pCommand, pConnection.TipoBaseDatos);
                    rangoConParametro = true;//Paso a true una vez que filtra por si alguno de los datos
                }
                else
                {
                    pWhere = AgregarFiltros(pWhere
                    , null
                    , null
                    , (DateTime?)null
                    , (DateTime?)null
                    , "datoaux7"
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux7").InnerText //datoaux aca esta en la technical key, dice que aqui no va crypt"
                    , null
                    , null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento").ChildNodes : null
                    , ref pCommand, pConnection.TipoBaseDatos);
                }
            }
            if (doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux8") != null)
            {
                //Filtro DatoAux8 si no filtro por ninguno de los parametros anteriores, si no lo hago por DatoAux
                if (!rangoConParametro)
                {
                    pWhere = AgregarFiltros(pWhere
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cliente") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cliente").InnerText : null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Vendedor") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Vendedor").InnerText : null
                    , (DateTime?)null
                    , (DateTime?)null
                    , "datoaux8"
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux8").InnerText //datoaux aca esta en la technical key, dice que aqui no va crypt"
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Moneda") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Moneda").InnerText : null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/FormaPago") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/FormaPago").InnerText : null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento").ChildNodes : null
                    , ref pCommand, pConnection.TipoBaseDatos);
                    rangoConParametro = true;//Paso a true una vez que filtra por si alguno de los datos
                }
                else
                {
                    pWhere = AgregarFiltros(pWhere
                    , null
                    , null
                    , (DateTime?)null
                    , (DateTime?)null
                    , "datoaux8"
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux8").InnerText //datoaux aca esta en la technical key, dice que aqui no va crypt"
                    , null
                    , null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento").ChildNodes : null
                    , ref pCommand, pConnection.TipoBaseDatos);
                }
            }
            if (doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux9") != null)
            {
                //Filtro DatoAux9 si no filtro por ninguno de los parametros anteriores, si no lo hago por DatoAux
                if (!rangoConParametro)
                {
                    pWhere = AgregarFiltros(pWhere
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cliente") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cliente").InnerText : null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Vendedor") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Vendedor").InnerText : null
                    , (DateTime?)null
                    , (DateTime?)null
                    , "datoaux9"
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux9").InnerText //datoaux aca esta en la technical key, dice que aqui no va crypt"
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Moneda") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Moneda").InnerText : null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/FormaPago") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/FormaPago").InnerText : null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento").ChildNodes : null
                    , ref pCommand, pConnection.TipoBaseDatos);
                    rangoConParametro = true;//Paso a true una vez que filtra por si alguno de los datos
                }
                else
                {
                    pWhere = AgregarFiltros(pWhere
                    , null
                    , null
                    , (DateTime?)null
                    , (DateTime?)null
                    , "datoaux9"
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux9").InnerText //datoaux aca esta en la technical key, dice que aqui no va crypt"
                    , null
                    , null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento").ChildNodes : null
                    , ref pCommand, pConnection.TipoBaseDatos);
                }
            }
            if (doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux10") != null)
            {
                //Filtro DatoAux10 si no filtro por ninguno de los parametros anteriores, si no lo hago por DatoAux
                if (!rangoConParametro)
                {
                    pWhere = AgregarFiltros(pWhere
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cliente") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cliente").InnerText : null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Vendedor") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Vendedor").InnerText : null
                    , (DateTime?)null
                    , (DateTime?)null
                    , "datoaux10"
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux10").InnerText //datoaux aca esta en la technical key, dice que aqui no va crypt"
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Moneda") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Moneda").InnerText : null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/FormaPago") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/FormaPago").InnerText : null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento").ChildNodes : null
                    , ref pCommand, pConnection.TipoBaseDatos);
                    rangoConParametro = true;//Paso a true una vez que filtra por si alguno de los datos
                }
                else
                {
                    pWhere = AgregarFiltros(pWhere
                    , null
                    , null
                    , (DateTime?)null
                    , (DateTime?)null
                    , "datoaux10"
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/DatoAux10").InnerText //datoaux aca esta en la technical key, dice que aqui no va crypt"
                    , null
                    , null
                    , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento").ChildNodes : null
                    , ref pCommand, pConnection.TipoBaseDatos);
                }
            }
            //Si no filtro por DatoAux antes, lo hago por los otros parametros
            if (!rangoConParametro)
            {
                // When no DatoAux node exists, the shared filters are still applied once, without
                // any datoaux column.
                pWhere = AgregarFiltros(pWhere
                , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cliente") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cliente").InnerText : null
                , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Vendedor") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Vendedor").InnerText : null
                , (DateTime?)null
                , (DateTime?)null
                , null
                , null
                , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Moneda") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Moneda").InnerText : null
                , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/FormaPago") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/FormaPago").InnerText : null
                , doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Cumplimiento").ChildNodes : null
                , ref pCommand, pConnection.TipoBaseDatos);
                rangoConParametro = true;//Paso a true una vez que filtra por si alguno de los datos
            }
            // The returned where already contains every condition added above.
            return pWhere;
        }

        /// <summary>
        /// This parses the criteria XML and combines the header conditions (Fecha, TipoDoc, Numero)
        /// with the secondary filters. LoadXml throws XmlException on malformed text.
        /// </summary>
        private string AgregarFiltrosXML(string pWhere, ref string pQuery, OdbcCommand pCommand, ConnectionUtils.ConnectionClass pConnection, string pFiltrosXML)
        {
            string whereAux = pWhere;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(pFiltrosXML);
            DALDataObjectEspecificos.DALFactura dalFactura = new DALDataObjectEspecificos.DALFactura();
            DBFacturas_Cabezal cabezal = new DBFacturas_Cabezal(pConnection.TipoBaseDatos);
            string auxWhere;

            // When Fecha is absent, a null date is passed, so the header condition uses only
            // TipoDoc and Numero.
            if (doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Fecha") == null)
            {
                auxWhere = dalFactura.GetWhereCondition(cabezal.TableName, null, doc.DocumentElement.SelectSingleNode("/RangoTransacciones/TipoDoc") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/TipoDoc").InnerText : null, doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Numero") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Numero").InnerText : null, null, false, false, pCommand, pConnection.TipoBaseDatos);
            }
            else
            {
                auxWhere = dalFactura.GetWhereCondition(cabezal.TableName, doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Fecha").InnerText, doc.DocumentElement.SelectSingleNode("/RangoTransacciones/TipoDoc") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/TipoDoc").InnerText : null, doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Numero") != null ? doc.DocumentElement.SelectSingleNode("/RangoTransacciones/Numero").InnerText : null, null, false, false, pCommand, pConnection.TipoBaseDatos);
            }

            // When a where already exists, the new header condition is appended with its leading
            // WHERE turned into AND.
            if (!string.IsNullOrEmpty(whereAux))
            {
                if (!string.IsNullOrEmpty(auxWhere))//Si el Where es diferente a vacío significa que tiene datos. Además tiene que ser diferente de null
                {
                    // This relies on auxWhere beginning with " WHERE ". Without that surrounding
                    // space, the keyword would remain in the text.
                    whereAux += auxWhere.Replace(" WHERE ", " AND ");//Agrego where
                }
            }
            else//Si no tiene Where se lo agrego
            {
                // With no existing where, the header condition is used without its WHERE.
                if (!string.IsNullOrEmpty(auxWhere))//Si el Where es diferente a vacío significa que tiene datos. Además tiene que ser diferente de null
                {
                    whereAux += auxWhere.Replace(" WHERE ", "");
                }
            }

            // auxWhere is reused for the secondary conditions, added after the header condition
            // merged into whereAux above.
            auxWhere = AgregarFiltrosSecundariosConsulta(whereAux, ref pQuery, pCommand, pConnection, doc);

            // When whereAux holds text, WHERE is turned into AND. When whereAux is empty, the
            // keyword is removed so the caller receives bare conditions.
            if (!string.IsNullOrEmpty(whereAux))
            {
                if (!string.IsNullOrEmpty(auxWhere))//Si el Where es diferente a vacío significa que tiene datos. Además tiene que ser diferente de null
                {
                    whereAux = auxWhere.Replace(" WHERE ", " AND ");//Agrego where
                }
            }
            else//Si no tiene Where se lo agrego
            {
                if (!string.IsNullOrEmpty(auxWhere))//Si el Where es diferente a vacío significa que tiene datos. Además tiene que ser diferente de null
                {
                    whereAux = auxWhere.Replace(" WHERE ", "");
                }
            }
            // An empty result means no condition applied.
            return whereAux;
        }
        
        /// <summary>
        /// This turns the packed operator, date and time ranges for edit, reprint, void and un-void
        /// into parameterized conditions on _AliasTabla.
        /// </summary>
        private string GetWhereRangoOperador(string pRangosOperador, bool pFecha, ref OdbcCommand pCommandFacturas, string pWhere, UtilQueries pUtilQuery, ConnectionUtils.ConnectionClass pConnectionClass)
        {
            var whereRetorno = pWhere;
            // A null string leaves the incoming where unchanged.
            if (pRangosOperador != null)
            {
                List<string> rangos = new List<string>();
                // Each block is 36 characters: operator from (6), operator to (6), date from (8),
                // date to (8), time from (4), time to (4). Integer division drops any trailing
                // partial block; for example, a length of 150 gives 4 blocks and the last 6
                // characters are ignored.
                rangos = Enumerable.Range(0, pRangosOperador.Length / 36)
                                        .Select(x => pRangosOperador.Substring(x * 36, 36))//6 Desde, 6 Hasta, 8 Desde, 8 Hasta, 4 Desde, 4 Hasta
                                        .ToList();
                // i is the block position and picks which operator, date and time columns are
                // used.
                int i = 0;
                ParamValue param = null;
                ParamValue param2 = null;

                ParamValue paramFecha = null;
                ParamValue paramFecha2 = null;

                ParamValue paramHora = null;
                ParamValue paramHora2 = null;

                foreach (var item in rangos)
                {
                    var pOperDesde = item.Substring(0, 6);
                    var pOperHasta = item.Substring(6, 6);
                    var where = "";

                    var pFechaDesde = item.Substring(12, 8);
                    var pFechaHasta = item.Substring(20, 8);
                    var whereFecha = "";

                    var pHoraDesde = item.Substring(28, 4);
                    var pHoraHasta = item.Substring(32, 4);
                    var whereHora = "";
                    // An operator filter is built when "from" has non-blank text, or when "to"
                    // holds anything other than the 'z' filler. An all-'z' "to" such as "zzzzzz"
                    // counts as no upper bound.
                    if ((!string.IsNullOrEmpty(pOperDesde) && !string.IsNullOrWhiteSpace(pOperDesde)) || pOperHasta.Replace("z", string.Empty).Length != 0)//pregunto por aca porque si el operador está vacío no tiene sentido ver la fecha
                    {
                        if (string.IsNullOrWhiteSpace(pOperDesde))
                        {
                            pOperDesde = "";
                        }
                        // TrimEnd runs first, so "zzz   " also counts as empty. The empty string
                        // passed on then stands for an open upper end.
                        if (pOperHasta.TrimEnd().Replace("z", string.Empty).Length == 0)
                        {
                            pOperHasta = "";
                        }
                        // The block position sets the columns: block 0 is modi, 1 is reimp, 2 is
                        // anula and 3 is desanula. A fifth or later block matches no case and adds
                        // no operator condition.
                        switch (i)
                        {
                            //Si es el choclo 1, el operador es el de modi, el choclo 2 el operador de reimpresion, en el 3 y 4 los operadores de anulado y desanulado respectivamente
                            case 0:
                                // Both halves share the column name. ConcatDesdeHastaWithAnd
                                // builds the lower and upper bound from them.
                                param = new ParamValue() { Name = "operadormodi", StrValue = pOperDesde, Tipo = typeof(string), Value = pOperDesde };
                                param2 = new ParamValue() { Name = "operadormodi", StrValue = pOperHasta, Tipo = typeof(string), Value = pOperHasta };
                                where = pUtilQuery.ConcatDesdeHastaWithAnd(this._AliasTabla, param, param2);
                                break;
                            case 1:
                                param = new ParamValue() { Name = "operadorreimp", StrValue = pOperDesde, Tipo = typeof(string), Value = pOperDesde };
                                param2 = new ParamValue() { Name = "operadorreimp", StrValue = pOperHasta, Tipo = typeof(string), Value = pOperHasta };
                                where = pUtilQuery.ConcatDesdeHastaWithAnd(this._AliasTabla, param, param2);
                                break;
                            case 2:
                                param = new ParamValue() { Name = "operadoranula", StrValue = pOperDesde, Tipo = typeof(string), Value = pOperDesde };
                                param2 = new ParamValue() { Name = "operadoranula", StrValue = pOperHasta, Tipo = typeof(string), Value = pOperHasta };
                                where = pUtilQuery.ConcatDesdeHastaWithAnd(this._AliasTabla, param, param2);
                                break;
                            case 3:
                                param = new ParamValue() { Name = "operadordesanula", StrValue = pOperDesde, Tipo = typeof(string), Value = pOperDesde };
                                param2 = new ParamValue() { Name = "operadordesanula", StrValue = pOperHasta, Tipo = typeof(string), Value = pOperHasta };
                                where = pUtilQuery.ConcatDesdeHastaWithAnd(this._AliasTabla, param, param2);
                                break;
                        }
                    }

                    // "01010001" and "31129999" are the widest bounds, so a block that keeps both
                    // adds no date condition. If either one differs, both are parsed and both
                    // bounds are applied.
                    if (pFechaDesde != "01010001" || pFechaHasta != "31129999")//pregunto porque no quiero que manden el valor máximo y el mínimo, sería joda hacer una consulta de toda la tabla
                    {
                        // Convert.ToInt32 throws FormatException when the 8 characters are not all
                        // digits. Invalid date text makes DateTime.Parse throw.
                        DateTime pFechaDesdeDT = DateTime.Parse(Utils.UtilStr.FromDateIntToString(Convert.ToInt32(pFechaDesde), false));//Convierto todo a fecha porque los campos son de tipo fecha
                        DateTime pFechaHastaDT = DateTime.Parse(Utils.UtilStr.FromDateIntToString(Convert.ToInt32(pFechaHasta), false));
                        switch (i)
                        {
                            //En todas la fecha de (Modi, anulado, etc)
                            case 0:
                                // The date parameter carries the DateTime because the columns hold
                                // dates. StrValue keeps the raw 8 characters.
                                paramFecha = new ParamValue() { Name = "fechamodi", StrValue = pFechaDesde, Tipo = typeof(int), Value = pFechaDesdeDT };
                                paramFecha2 = new ParamValue() { Name = "fechamodi", StrValue = pFechaHasta, Tipo = typeof(int), Value = pFechaHastaDT };
                                whereFecha = pUtilQuery.ConcatDesdeHastaWithAnd(this._AliasTabla, paramFecha, paramFecha2);
                                break;
                            case 1:
                                paramFecha = new ParamValue() { Name = "fechareimp", StrValue = pFechaDesde, Tipo = typeof(int), Value = pFechaDesdeDT };
                                paramFecha2 = new ParamValue() { Name = "fechareimp", StrValue = pFechaHasta, Tipo = typeof(int), Value = pFechaHastaDT };
                                whereFecha = pUtilQuery.ConcatDesdeHastaWithAnd(this._AliasTabla, paramFecha, paramFecha2);
                                break;
                            case 2:
                                paramFecha = new ParamValue() { Name = "fechaanula", StrValue = pFechaDesde, Tipo = typeof(int), Value = pFechaDesdeDT };
                                paramFecha2 = new ParamValue() { Name = "fechaanula", StrValue = pFechaHasta, Tipo = typeof(int), Value = pFechaHastaDT };
                                whereFecha = pUtilQuery.ConcatDesdeHastaWithAnd(this._AliasTabla, paramFecha, paramFecha2);
                                break;
                            case 3:
                                paramFecha = new ParamValue() { Name = "fechadesanula", StrValue = pFechaDesde, Tipo = typeof(int), Value = pFechaDesdeDT };
                                paramFecha2 = new ParamValue() { Name = "fechadesanula", StrValue = pFechaHasta, Tipo = typeof(int), Value = pFechaHastaDT };
                                whereFecha = pUtilQuery.ConcatDesdeHastaWithAnd(this._AliasTabla, paramFecha, paramFecha2);
                                break;
                        }
                    }

                    // "0000" to "2359" covers the whole day, so only a narrower range adds a time
                    // condition.
                    if (pHoraDesde != "0000" || pHoraHasta != "2359")//pregunto porqué no quiero que manden el valor máximo y el mínimo
                    {
                        // Seconds are appended so the upper minute is fully included. For example,
                        // "0930" becomes 93000 and "1745" becomes 174559, giving the range
                        // 09:30:00 to 17:45:59.
                        int pHoraDesdeInt = Convert.ToInt32(pHoraDesde + "00");//La hora es de 0000 a 2359, acá le concateno los segundos que son 00 o 59, respectivamente
                        int pHoraHastaInt = Convert.ToInt32(pHoraHasta + "59");
                        switch (i)
                        {
                            //En todas está la hora de (Modi, anulado, etc)
                            case 0:
                                // The hour columns are compared as six-digit integers of the form
                                // HHMMSS.
                                paramHora = new ParamValue() { Name = "horamodi", StrValue = pHoraDesde, Tipo = typeof(int), Value = pHoraDesdeInt };
                                paramHora2 = new ParamValue() { Name = "horamodi", StrValue = pHoraHasta, Tipo = typeof(int), Value = pHoraHastaInt };
                                whereHora = pUtilQuery.ConcatDesdeHastaWithAnd(this._AliasTabla, paramHora, paramHora2);
                                break;
                            case 1:
                                paramHora = new ParamValue() { Name = "horareimp", StrValue = pHoraDesde, Tipo = typeof(int), Value = pHoraDesdeInt };
                                paramHora2 = new ParamValue() { Name = "horareimp", StrValue = pHoraHasta, Tipo = typeof(int), Value = pHoraHastaInt };
                                whereHora = pUtilQuery.ConcatDesdeHastaWithAnd(this._AliasTabla, paramHora, paramHora2);
                                break;
                            case 2:
                                paramHora = new ParamValue() { Name = "horaanula", StrValue = pHoraDesde, Tipo = typeof(int), Value = pHoraDesdeInt };
                                paramHora2 = new ParamValue() { Name = "horaanula", StrValue = pHoraHasta, Tipo = typeof(int), Value = pHoraHastaInt };
                                whereHora = pUtilQuery.ConcatDesdeHastaWithAnd(this._AliasTabla, paramHora, paramHora2);
                                break;
                            case 3:
                                paramHora = new ParamValue() { Name = "horadesanula", StrValue = pHoraDesde, Tipo = typeof(int), Value = pHoraDesdeInt };
                                paramHora2 = new ParamValue() { Name = "horadesanula", StrValue = pHoraHasta, Tipo = typeof(int), Value = pHoraHastaInt };
                                whereHora = pUtilQuery.ConcatDesdeHastaWithAnd(this._AliasTabla, paramHora, paramHora2);
                                break;
                        }
                    }
                    // Empty parts are combined with ConcatStrWithAnd, so a block can contribute
                    // any mix of operator, date and time conditions, or nothing.
                    var whereFinal = pUtilQuery.ConcatStrWithAnd(where, whereFecha);
                    whereFinal = pUtilQuery.ConcatStrWithAnd(whereFinal, whereHora);

                    // Every block's conditions are ANDed onto the accumulated where, so a row must
                    // satisfy all the given blocks at once.
                    whereRetorno = pUtilQuery.ConcatStrWithAnd(whereRetorno, whereFinal);
                    // i advances on every block, including blocks that added no condition, so the
                    // mapping to columns always follows the position.
                    i++;
                }
            }

            return whereRetorno;
        }

        //Esta función es para Genéricos
        private string GetWhereFiltroRangoExtension(string pRangosExtension, bool pFecha, ref OdbcCommand pCommandFacturas, string pWhere, ref string pQuery, UtilQueries pUtilQuery, ConnectionUtils.ConnectionClass pConnectionClass)
        {
            var whereRetorno = pWhere;
            // A null string leaves the incoming where unchanged.
            if (pRangosExtension != null)
            {
                List<string> rangos = new List<string>();
                if (!pFecha)
                {
                    if (pConnectionClass.TipoBaseDatos.Equals(TipoBD.SQLSERVER) || pConnectionClass.TipoBaseDatos.Equals(TipoBD.IBM_Cloud))
                    {
                        // On SQLSERVER and IBM_Cloud, each non-date extension value is 6
                        // characters; other databases use 12. Dates are always 8 characters.
                        rangos = Enumerable.Range(0, pRangosExtension.Length / 6)
                                        .Select(x => pRangosExtension.Substring(x * 6, 6))
                                        .ToList();
                    }
                    else
                    {
                        rangos = Enumerable.Range(0, pRangosExtension.Length / 12)
                                        .Select(x => pRangosExtension.Substring(x * 12, 12))
                                        .ToList();
                    }
                }
                else
                {
                    rangos = Enumerable.Range(0, pRangosExtension.Length / 8)
                                    .Select(x => pRangosExtension.Substring(x * 8, 8))
                                    .ToList();
                }
                int i = 0;
                ParamValue param = null;
                ParamValue param2 = null;

                foreach (var item in rangos)
                {
                    // Blank chunks are skipped, but they still count toward the pairing.
                    if (!string.IsNullOrEmpty(item) && !string.IsNullOrWhiteSpace(item))
                    {
                        // An all-'z' value, or a date equal to one of the extreme bounds, leaves
                        // that side null. ConcatDesdeHastaWithAnd then receives only the other
                        // side.
                        if ((!pFecha && item.Replace("z", string.Empty).Length != 0) || (pFecha && (item != "01010001" && item != "31129999")))         // Filtra si el dato existe
                        {
                            // Chunks alternate: even positions are "from" and odd positions are
                            // "to". i/2+1 gives the column, so chunks 0 and 1 fill extension1, and
                            // chunks 2 and 3 fill extension2.
                            if (i % 2 == 0)
                            {
                                param = new ParamValue() { Name = "extension" + ((i / 2) + 1), StrValue = item, Tipo = typeof(string), Value = item };
                            }
                            else
                            {
                                param2 = new ParamValue() { Name = "extension" + ((i / 2) + 1), StrValue = item, Tipo = typeof(string), Value = item };
                            }
                        }
                    }
                    // The range is flushed only at odd positions, once both halves of a pair have
                    // been read. A final unpaired "from" chunk therefore never adds a condition.
                    if (i > 0 && i % 2 != 0)//Si ya nos metimos más de una vez a pData2Aux[i] (o sea al else) y si estamos en un impar, significa que terminamos una de las vueltas de for, osea, terminamos de armar el rango desde-hasta, en cuyo caso entramos en el If
                    {
                        // When both sides of a pair were skipped, no join and no condition are
                        // added for that extension.
                        if (param != null || param2 != null)
                        {
                            //Si el join de facLinA no está, lo concateno. Acá tengo que hacer el ínner join para la extensión. Lo hago acá porque lo quiero hacer una sola vez.
                            if (!pQuery.Contains("facLinA"))
                            {
                                if (param != null || param2 != null)
                                {
                                    // Lines are matched to their header on fecha, tipodoc and
                                    // numero together.
                                    pQuery = pQuery + " INNER JOIN facturas_linea facLinA ON facLinA.fecha = facturas_cabezal.fecha AND facLinA.tipodoc = facturas_cabezal.tipodoc AND facLinA.numero = facturas_cabezal.numero";
                                }
                            }
                            //Acá se contruye el where
                            var whereDesdeHasta = pUtilQuery.ConcatDesdeHastaWithAnd("facLinA", param, param2);
                            whereRetorno = pUtilQuery.ConcatStrWithAnd(whereRetorno, whereDesdeHasta);

                            // Both halves are cleared so values from one pair cannot carry over
                            // into the next extension.
                            param = null;
                            param2 = null;
                        }
                    }
                    // i counts every chunk, including blank or skipped ones, so the from/to parity
                    // and the extension number stay aligned with the chunk's position.
                    i++;
                }
            }
            return whereRetorno;
        }
    }
}
