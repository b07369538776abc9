/*
 * Builds invoice header queries from an XML range document and turns the matching headers into
 * transaction contracts. GetFacturasCabezal reads Fecha, TipoDoc and Numero under
 * /RangoTransacciones. It asks the DAL for a header query, appends secondary filters, and executes
 * it, all on one OdbcCommand. GetFacturasCompletas then loads each header through a shared
 * calculator held in virtualDotNet. When a TotalAPagar node is present, it keeps only the
 * transactions whose total fits that value or range.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Xml;
using System.Xml.XPath;
using System.Linq;
using Psig6Interop;
using ConnectionUtils;
using Utils;
using PSIGContracts;
using DBClases;
using DALDataObject;
using DALDataObjectEspecificos;
using UtilQuery;

namespace DotNet
{
    public partial class MonitorDotNet : TablasDotNet
    {
        #region DatosMonitor

        private List<DBFacturas_Cabezal> GetFacturasCabezal(string pFiltros, ConnectionClass pConnectionClass, XmlDocument pDoc, DALFactura pQueryClass, string pEmpresa, bool pEsLocal)
        {
            // One command object goes to query building, secondary filters and execution, so
            // parameters added at each step stay attached to the command that finally runs.
            OdbcCommand _Command = new OdbcCommand();
            string _Query = "";

            // Without a Fecha node the date argument is null; TipoDoc and Numero use ?. so a
            // missing node also yields null rather than throwing.
            if (pDoc.DocumentElement.SelectSingleNode("/RangoTransacciones/Fecha") == null)
            {
                _Query = pQueryClass.GetQueryCabezalFactura(null, pDoc.DocumentElement.SelectSingleNode("/RangoTransacciones/TipoDoc")?.InnerText, pDoc.DocumentElement.SelectSingleNode("/RangoTransacciones/Numero")?.InnerText, pConnectionClass, _Command, pEmpresa, pEsLocal);
            }
            else
            {
                _Query = pQueryClass.GetQueryCabezalFactura(pDoc.DocumentElement.SelectSingleNode("/RangoTransacciones/Fecha").InnerText, pDoc.DocumentElement.SelectSingleNode("/RangoTransacciones/TipoDoc")?.InnerText, pDoc.DocumentElement.SelectSingleNode("/RangoTransacciones/Numero")?.InnerText, pConnectionClass, _Command, pEmpresa, pEsLocal);
            }


            string _WhereAdicional = "";
            // _WhereAdicional is passed by ref, but its value after the call is not used here.
            _Query = AgregarFiltrosSecundariosConsulta(_Query, ref _WhereAdicional, _Command, pConnectionClass, pDoc);

            return pQueryClass.ExecuteQueryFacturas(_Query, pConnectionClass, _Command, pEmpresa, pEsLocal);
        }

        private List<TransaccionContract> GetFacturasCompletas(List<DBFacturas_Cabezal> pDBFacturasCabezalList, ConnectionClass pConnectionClass, XmlDocument pDoc, DALFactura pQueryClass, string pEmpresa, bool pEsLocal)
        {
            List<TransaccionContract> _TransaccionContractList = new List<TransaccionContract>();

            // The calculator is created only once and only when there is at least one header;
            // later calls reuse the existing instance along with its gCantidadIni.
            if (pDBFacturasCabezalList.Count > 0 && virtualDotNet == null)
            {
                virtualDotNet = new CalculoVirtualDotNet(this._connectionString);
                virtualDotNet.gCantidadIni = this.gCantidadIni;
            }

            foreach (var _DBCabezalTrx in pDBFacturasCabezalList)
            {
                // The current header is set on the shared calculator before each load, because
                // CargarDatosACabezalTransacciones receives no header argument.
                virtualDotNet.gDBFacturasCabezal = _DBCabezalTrx;
                TransaccionContract _Trx = virtualDotNet.CargarDatosACabezalTransacciones(pConnectionClass, pQueryClass, pEmpresa, pEsLocal);
                                
                if (pDoc.DocumentElement.SelectSingleNode("/RangoTransacciones/TotalAPagar") != null)
                {
                    var _Importe = pDoc.DocumentElement.SelectSingleNode("/RangoTransacciones/TotalAPagar").InnerText;
                    if ((_Importe.Contains(":") && _Trx.TotalAPagar >= Convert.ToDouble(_Importe.Split(':')[0]) && _Trx.TotalAPagar <= Convert.ToDouble(_Importe.Split(':')[1])) || (!_Importe.Contains(":") && _Trx.TotalAPagar == Convert.ToDouble(_Importe)))
                    {
                        _TransaccionContractList.Add(_Trx);
                    }
                }
                else
                {
                    _TransaccionContractList.Add(_Trx);
                }
            }

            return _TransaccionContractList;
        }

        #endregion
    }
}
