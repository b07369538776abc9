/*
 * Builds two pieces of the SQL text for a monitor over the facturas_cabezal table: the select and
 * from part with optional joins, and the order by clause. GetOrderByMonitor reads up to three sort
 * codes from a configuration row and maps each through FromCodigoToString to a column name and the
 * columns that name needs. A level whose name the query already projects is sorted in SQL;
 * otherwise every level of that row is appended to res.Cabezal and to gOrden. This shared state
 * lives on the instance, together with requiereCampoCalculado and gCantidadIni, so res must be
 * assigned before GetOrderByMonitor runs. AgregarJoinQuery works on its own, deciding joins only
 * from the column names it is given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using DBClases;
using DALDataObject;
using PSIGContracts;
using DALDataObjectEspecificos;

namespace DotNet
{
    public partial class MonitorDotNet: TablasDotNet
    {
        /// <summary>
        /// Its Cabezal list is read for its count and extended by GetOrderByMonitor, so it must be
        /// non-null before that method runs.
        /// </summary>
        public MonitorContract res;
        /// <summary>
        /// Raised by FromCodigoToString for total codes and by GetOrderByMonitor when a sort level
        /// needs columns the query does not project; nothing shown here lowers it.
        /// </summary>
        public bool requiereCampoCalculado;
        private CalculoVirtualDotNet virtualDotNet;
        
        private Hashtable descripcionesConocidas = new Hashtable();
      	/// <summary>
      	/// Sort levels that could not all go into SQL, appended in first, second, third level order
      	/// by GetOrderByMonitor.
      	/// </summary>
      	private readonly List<OrderClass> gOrden = new List<OrderClass>();
        private Dictionary<string, string> columnasGrabacion;
        
      	/// <summary>
      	/// These parameter and data-access fields are static, so one value is shared by every
      	/// MonitorDotNet instance.
      	/// </summary>
      	private static DBClases.DBParamDoc gParamDoc = null;
  		/// <summary>
  		/// Static like the fields around it, but the constructor replaces it with a new table, so
  		/// each new instance discards the table held by earlier ones.
  		/// </summary>
  		private static Hashtable gTablaParamDoc; 
  		
        private static DBClases.DBParamFac gParamFac = null;
        private static DBClases.DBParam_Sistema gParamSis = null;
        private static DALDataObjectEspecificos.DALFactura gDalFac = null;
        /// <summary>
        /// Cleared by sort code 43 in FromCodigoToString; code 44 maps to the same name but leaves
        /// it unchanged.
        /// </summary>
        private bool gCantidadIni;
        
        private Dictionary<string, Object > gOrigenRutinaCliente;
		private Dictionary<string, Object > gOrigenRutinaEstandar;

        public MonitorDotNet(string p_connectionString):base(p_connectionString)
        {
        	// The same table name appears as the column prefix in the strings built below.
        	this._AliasTabla= "facturas_cabezal";
        	gTablaParamDoc= new Hashtable();
        	gOrigenRutinaCliente= new Dictionary<string, Object >();
			gOrigenRutinaEstandar= new Dictionary<string, Object >();
        }
        
        //traduce los codigos a texto
        private string FromCodigoToString(int codigo, ref List<string> camposProyeccion, ref List<string> camposDefinidosEnRutina)
        {
        	// Maps a numeric column code to the name used as the sort field or header name, and
        	// appends to camposProyeccion every facturas_cabezal column that name depends on; the
        	// list is only added to, so repeated codes add duplicate entries.
        	string retorno="";
	    	// Codes outside 1 to 97 match no case, add nothing and leave the result as the empty
	    	// string.
	    	switch(codigo)
	    	{
	    		case 1:
	    			retorno="fecha";
	    			// The returned name and the projected column must stay identical for SQL
	    			// ordering to work. GetOrderByMonitor compares "facturas_cabezal." + name
	    			// against the query's projection, the list this method fills for the items.
	    			camposProyeccion.Add("facturas_cabezal.fecha");
	    			break;
	    		case 2:
	    			retorno="tipodoc";
	    			camposProyeccion.Add("facturas_cabezal.tipodoc");
	    			break;
	    		case 3:
	    			retorno="numero";
	    			camposProyeccion.Add("facturas_cabezal.numero");
	    			break;
	    		case 4:
	    			retorno="tipoingreso";
	    			camposProyeccion.Add("facturas_cabezal.tipoingreso");
	    			break;
	    		case 5:
	    			// The status name needs five flag columns, so all five are required in the
	    			// projection; code 42 below produces the same name and columns.
	    			retorno="estadoMAX";
	    			camposProyeccion.Add("facturas_cabezal.impresa");
	    			camposProyeccion.Add("facturas_cabezal.anulada");
	    			camposProyeccion.Add("facturas_cabezal.contabilizada");
	    			camposProyeccion.Add("facturas_cabezal.stock");
	    			camposProyeccion.Add("facturas_cabezal.cumplido");
	    			break;
	    		case 6:
	    			retorno="codlocal";
	    			camposProyeccion.Add("facturas_cabezal.codlocal");
	    			break;
	    		case 7:
	    			retorno="moneda";
	    			camposProyeccion.Add("facturas_cabezal.moneda");
	    			break;
	    		case 8:
	    			retorno="tipocambio";
	    			camposProyeccion.Add("facturas_cabezal.tipocambio");
	    			break;
	    		case 9:
	    			retorno="redondeo";
	    			camposProyeccion.Add("facturas_cabezal.redondeo");
	    			break;
	    		case 10:
	    			retorno="cliente";
	    			camposProyeccion.Add("facturas_cabezal.cliente");
	    			break;
	    		case 11:
	    			// The client-name column is derived from the client code, so only
	    			// facturas_cabezal.cliente is required.
	    			retorno="nombreCliente";
	    			camposProyeccion.Add("facturas_cabezal.cliente");
	    			break;
	    		case 12:
	    			retorno="direccion";
	    			camposProyeccion.Add("facturas_cabezal.direccion");
	    			break;
	    		case 13:
	    			retorno="localidad";
	    			camposProyeccion.Add("facturas_cabezal.localidad");
	    			break;
	    		case 14:
	    			retorno="telefono";
	    			camposProyeccion.Add("facturas_cabezal.telefono");
	    			break;
	    		case 15:
	    			retorno="ruc";
	    			camposProyeccion.Add("facturas_cabezal.ruc");
	    			break;
	    		case 16:
	    			retorno="exentoiva";
	    			camposProyeccion.Add("facturas_cabezal.exentoiva");
	    			break;
	    		case 17:
	    			retorno="vendedor";
	    			camposProyeccion.Add("facturas_cabezal.vendedor");
	    			break;
	    		case 18:
	    			retorno="comision";
	    			camposProyeccion.Add("facturas_cabezal.comision");
	    			break;
	    		case 19:
	    			retorno="formapago";
	    			camposProyeccion.Add("facturas_cabezal.formapago");
	    			break;
	    		case 20:
	    			retorno="venc1";
	    			camposProyeccion.Add("facturas_cabezal.venc1");
	    			break;
	    		case 21:
	    			retorno="venc2";
	    			camposProyeccion.Add("facturas_cabezal.venc2");
	    			break;
	    		case 22:
	    			retorno="pricuota";
	    			camposProyeccion.Add("facturas_cabezal.pricuota");
	    			break;
	    		case 23:
	    			retorno="obs1";
	    			camposProyeccion.Add("facturas_cabezal.obs1");
	    			break;
	    		case 24:
	    			retorno="obs2";
	    			camposProyeccion.Add("facturas_cabezal.obs2");
	    			break;
	    		case 25:
	    			retorno="dtoglobal";
	    			camposProyeccion.Add("facturas_cabezal.dtoglobal");
	    			break;
	    		case 26:
	    			retorno="DtoComp1";
	    			camposProyeccion.Add("facturas_cabezal.DtoComp1");
	    			break;
	    		case 27:
	    			retorno="DtoComp2";
	    			camposProyeccion.Add("facturas_cabezal.DtoComp2");
	    			break;
	    		case 28:
	    			retorno="DtoComp3";
	    			camposProyeccion.Add("facturas_cabezal.DtoComp3");
	    			break;
	    		case 29:
	    			retorno="TotIva";
	    			// Calculated totals add no column. They only raise requiereCampoCalculado,
	    			// which GetColumnasAMostrar clears for each monitor.
	    			requiereCampoCalculado = true;
	    			break;
	    		case 30:
	    			retorno="TotBrom";
	    			requiereCampoCalculado = true;
	    			break;
	    		case 31:
	    			// Each auxiliary field brings four columns: the value plus its t, s and f
	    			// prefixed companions; the nombredatoaux codes require the same four.
	    			retorno="datoaux1";
	    			camposProyeccion.Add("facturas_cabezal.datoaux1");
	    			camposProyeccion.Add("facturas_cabezal.tdatoaux1");
	    			camposProyeccion.Add("facturas_cabezal.sdatoaux1");
	    			camposProyeccion.Add("facturas_cabezal.fdatoaux1");
	    			break;
	    		case 32:
	    			retorno="datoaux2";
	    			camposProyeccion.Add("facturas_cabezal.datoaux2");
	    			camposProyeccion.Add("facturas_cabezal.tdatoaux2");
	    			camposProyeccion.Add("facturas_cabezal.sdatoaux2");
	    			camposProyeccion.Add("facturas_cabezal.fdatoaux2");
	    			break;
	    		case 33:
	    			retorno="datoaux3";
	    			camposProyeccion.Add("facturas_cabezal.datoaux3");
	    			camposProyeccion.Add("facturas_cabezal.tdatoaux3");
	    			camposProyeccion.Add("facturas_cabezal.sdatoaux3");
	    			camposProyeccion.Add("facturas_cabezal.fdatoaux3");
	    			break;
	    		case 34:
	    			retorno="datoaux4";
	    			camposProyeccion.Add("facturas_cabezal.datoaux4");
	    			camposProyeccion.Add("facturas_cabezal.tdatoaux4");
	    			camposProyeccion.Add("facturas_cabezal.sdatoaux4");
	    			camposProyeccion.Add("facturas_cabezal.fdatoaux4");
	    			break;
	    		case 35:
	    			retorno="enlace";
	    			camposProyeccion.Add("facturas_cabezal.enlace");
	    			break;
	    		case 36:
	    			retorno="operador";
	    			camposProyeccion.Add("facturas_cabezal.operador");
	    			break;
	    		// Codes 37 to 41, 52 to 57, 74, 75 and 93 to 97 return a name but add no column
	    		// and raise no flag, so such a sort level requires nothing from the projection.
	    		case 37:
	    			retorno="Tope Credito";
	    			break;
	    		case 38:
	    			retorno="Stock";
	    			break;
	    		case 39:
	    			retorno="D. relacionado";
	    			break;
	    		case 40:
	    			retorno="Tipo Documento";
	    			break;
	    		case 41:
	    			retorno="descpd";
	    			break;
	    		case 42:
	    			retorno="estadoMAX";
	    			camposProyeccion.Add("facturas_cabezal.impresa");
	    			camposProyeccion.Add("facturas_cabezal.anulada");
	    			camposProyeccion.Add("facturas_cabezal.contabilizada");
	    			camposProyeccion.Add("facturas_cabezal.stock");
	    			camposProyeccion.Add("facturas_cabezal.cumplido");
	    			break;
	    		case 43:
	    			// Same name as code 44, but this code also clears gCantidadIni.
	    			retorno="TotalAPagar";
	    			requiereCampoCalculado = true;
	    			gCantidadIni = false;
	    			break;
	    		case 44:
	    			retorno="TotalAPagar";
	    			requiereCampoCalculado = true;
	    			break;
	    		case 45:
	    			// Name columns such as this one require only the code column they are looked
	    			// up from, here codlocal.
	    			retorno="nombreLocal";
	    			camposProyeccion.Add("facturas_cabezal.codlocal");
	    			break;
	    		case 46:
	    			retorno="nombreVendedor";
	    			camposProyeccion.Add("facturas_cabezal.vendedor");
	    			break;
	    		case 47:
	    			retorno="nombreMoneda";
	    			camposProyeccion.Add("facturas_cabezal.moneda");
	    			break;
	    		case 48:
	    			retorno="nombredatoaux1";
	    			camposProyeccion.Add("facturas_cabezal.datoaux1");
	    			camposProyeccion.Add("facturas_cabezal.tdatoaux1");
	    			camposProyeccion.Add("facturas_cabezal.sdatoaux1");
	    			camposProyeccion.Add("facturas_cabezal.fdatoaux1");
	    			break;
	    		case 49:
	    			retorno="nombredatoaux2";
	    			camposProyeccion.Add("facturas_cabezal.datoaux2");
	    			camposProyeccion.Add("facturas_cabezal.tdatoaux2");
	    			camposProyeccion.Add("facturas_cabezal.sdatoaux2");
	    			camposProyeccion.Add("facturas_cabezal.fdatoaux2");
	    			break;
	    		case 50:
	    			retorno="nombredatoaux3";
	    			camposProyeccion.Add("facturas_cabezal.datoaux3");
	    			camposProyeccion.Add("facturas_cabezal.tdatoaux3");
	    			camposProyeccion.Add("facturas_cabezal.sdatoaux3");
	    			camposProyeccion.Add("facturas_cabezal.fdatoaux3");
	    			break;
	    		case 51:
	    			retorno="nombredatoaux4";
	    			camposProyeccion.Add("facturas_cabezal.datoaux4");
	    			camposProyeccion.Add("facturas_cabezal.tdatoaux4");
	    			camposProyeccion.Add("facturas_cabezal.sdatoaux4");
	    			camposProyeccion.Add("facturas_cabezal.fdatoaux4");
	    			break;
	    		case 52:
	    			retorno="nombre de la primera descripcion de detalle";
	    			
	    			break;
	    		case 53:
	    			retorno="columna1";
	    			break;
	    		case 54:
	    			retorno="columna2";
	    			break;
	    		case 55:
	    			retorno="columna3";
	    			break;
	    		case 56:
	    			retorno="columna4";
	    			break;
	    		case 57:
	    			retorno="columna5";
	    			break;
	    		case 58:
	    			retorno="datoaux5";
	    			camposProyeccion.Add("facturas_cabezal.datoaux5");
	    			camposProyeccion.Add("facturas_cabezal.tdatoaux5");
	    			camposProyeccion.Add("facturas_cabezal.sdatoaux5");
	    			camposProyeccion.Add("facturas_cabezal.fdatoaux5");
	    			break;
	    		case 59:
	    			retorno="nombredatoaux5";
	    			camposProyeccion.Add("facturas_cabezal.datoaux5");
	    			camposProyeccion.Add("facturas_cabezal.tdatoaux5");
	    			camposProyeccion.Add("facturas_cabezal.sdatoaux5");
	    			camposProyeccion.Add("facturas_cabezal.fdatoaux5");
	    			break;
	    		case 60:
	    			retorno="datoaux6";
	    			camposProyeccion.Add("facturas_cabezal.datoaux6");
	    			camposProyeccion.Add("facturas_cabezal.tdatoaux6");
	    			camposProyeccion.Add("facturas_cabezal.sdatoaux6");
	    			camposProyeccion.Add("facturas_cabezal.fdatoaux6");
	    			break;
	    		case 61:
	    			retorno="nombredatoaux6";
	    			camposProyeccion.Add("facturas_cabezal.datoaux6");
	    			camposProyeccion.Add("facturas_cabezal.tdatoaux6");
	    			camposProyeccion.Add("facturas_cabezal.sdatoaux6");
	    			camposProyeccion.Add("facturas_cabezal.fdatoaux6");
	    			break;
	    		case 62:
	    			retorno="datoaux7";
	    			camposProyeccion.Add("facturas_cabezal.datoaux7");
	    			camposProyeccion.Add("facturas_cabezal.tdatoaux7");
	    			camposProyeccion.Add("facturas_cabezal.sdatoaux7");
	    			camposProyeccion.Add("facturas_cabezal.fdatoaux7");
	    			break;
	    		case 63:
	    			retorno="nombredatoaux7";
	    			camposProyeccion.Add("facturas_cabezal.datoaux7");
	    			camposProyeccion.Add("facturas_cabezal.tdatoaux7");
	    			camposProyeccion.Add("facturas_cabezal.sdatoaux7");
	    			camposProyeccion.Add("facturas_cabezal.fdatoaux7");
	    			break;
	    		case 64:
	    			retorno="datoaux8";
	    			camposProyeccion.Add("facturas_cabezal.datoaux8");
	    			camposProyeccion.Add("facturas_cabezal.tdatoaux8");
	    			camposProyeccion.Add("facturas_cabezal.sdatoaux8");
	    			camposProyeccion.Add("facturas_cabezal.fdatoaux8");
	    			break;
	    		case 65:
	    			retorno="nombredatoaux8";
	    			camposProyeccion.Add("facturas_cabezal.datoaux8");
	    			camposProyeccion.Add("facturas_cabezal.tdatoaux8");
	    			camposProyeccion.Add("facturas_cabezal.sdatoaux8");
	    			camposProyeccion.Add("facturas_cabezal.fdatoaux8");
	    			break;
	    		case 66:
	    			retorno="datoaux9";
	    			camposProyeccion.Add("facturas_cabezal.datoaux9");
	    			camposProyeccion.Add("facturas_cabezal.tdatoaux9");
	    			camposProyeccion.Add("facturas_cabezal.sdatoaux9");
	    			camposProyeccion.Add("facturas_cabezal.fdatoaux9");
	    			break;
	    		case 67:
	    			retorno="nombredatoaux9";
	    			camposProyeccion.Add("facturas_cabezal.datoaux9");
	    			camposProyeccion.Add("facturas_cabezal.tdatoaux9");
	    			camposProyeccion.Add("facturas_cabezal.sdatoaux9");
	    			camposProyeccion.Add("facturas_cabezal.fdatoaux9");
	    			break;
	    		case 68:
	    			retorno="datoaux10";
	    			camposProyeccion.Add("facturas_cabezal.datoaux10");
	    			camposProyeccion.Add("facturas_cabezal.tdatoaux10");
	    			camposProyeccion.Add("facturas_cabezal.sdatoaux10");
	    			camposProyeccion.Add("facturas_cabezal.fdatoaux10");
	    			break;
	    		case 69:
	    			retorno="nombredatoaux10";
	    			camposProyeccion.Add("facturas_cabezal.datoaux10");
	    			camposProyeccion.Add("facturas_cabezal.tdatoaux10");
	    			camposProyeccion.Add("facturas_cabezal.sdatoaux10");
	    			camposProyeccion.Add("facturas_cabezal.fdatoaux10");
	    			break;
	    		case 70:
	    			retorno="razonsocial";
	    			camposProyeccion.Add("facturas_cabezal.razonsocial");
	    			break;
	    		case 71:
	    			retorno="cedula";
	    			camposProyeccion.Add("facturas_cabezal.cedula");
	    			break;
	    		case 72:
	    			retorno="libreta";
	    			camposProyeccion.Add("facturas_cabezal.libreta");
	    			break;
	    		case 73:
	    			retorno="terminal";
	    			camposProyeccion.Add("facturas_cabezal.terminal");
	    			break;
	    		case 74:
	    			retorno="primer fecha de enlace";
	    			break;
	    		case 75:
	    			retorno="primer tipo de enlace";
	    			break;
	    		case 76:
	    			// From here to code 92 the returned text is a label with spaces, which can
	    			// never equal a projected column name, so GetOrderByMonitor always sends these
	    			// codes down the header path.
	    			retorno="Fecha de grabada";
	    			camposProyeccion.Add("facturas_cabezal.fechagrab");
	    			break;
	    		case 77:
	    			retorno="Hora de grabada";
	    			camposProyeccion.Add("facturas_cabezal.hora");
	    			break;
	    		case 78:
	    			retorno="Usuario que modificada";
	    			camposProyeccion.Add("facturas_cabezal.operadormodi");
	    			break;
	    		case 79:
	    			retorno="Fecha de modificada";
	    			camposProyeccion.Add("facturas_cabezal.fechamodi");
	    			break;
	    		case 80:
	    			retorno="Hora de modificada";
	    			camposProyeccion.Add("facturas_cabezal.horamodi");
	    			break;
	    		case 81:
	    			retorno="Usuario que reimprimio";
	    			camposProyeccion.Add("facturas_cabezal.operadorreimp");
	    			break;
	    		case 82:
	    			retorno="Fecha de reimprimio";
	    			camposProyeccion.Add("facturas_cabezal.fechareimp");
	    			break;
	    		case 83:
	    			retorno="Hora de reimprimio";
	    			camposProyeccion.Add("facturas_cabezal.horareimp");
	    			break;
	    		case 84:
	    			retorno="Usuario que anulo";
	    			camposProyeccion.Add("facturas_cabezal.operadoranula");
	    			break;
	    		case 85:
	    			retorno="Fecha de anulo";
	    			camposProyeccion.Add("facturas_cabezal.fechaanula");
	    			break;
	    		case 86:
	    			retorno="Hora de anulo";
	    			camposProyeccion.Add("facturas_cabezal.horaanula");
	    			break;
	    		case 87:
	    			retorno="Usuario que Desanulo";
	    			camposProyeccion.Add("facturas_cabezal.operadordesanula");
	    			break;
	    		case 88:
	    			retorno="Fecha de Desanulo";
	    			camposProyeccion.Add("facturas_cabezal.fechadesanula");
	    			break;
	    		case 89:
	    			retorno="Hora de Desanulo";
	    			camposProyeccion.Add("facturas_cabezal.horadesanula");
	    			break;
	    		case 90:
	    			retorno="Usuario que Elimino";
	    			camposProyeccion.Add("facturas_cabezal.operadorelimina");
	    			break;
	    		case 91:
	    			retorno="Fecha de Elimino";
	    			camposProyeccion.Add("facturas_cabezal.fechaelimina");
	    			break;
	    		case 92:
	    			retorno="Hora de Elimino";
	    			camposProyeccion.Add("facturas_cabezal.horaelimina");
	    			break;
	    		case 93:
	    			retorno="columna6";
	    			break;
	    		case 94:
	    			retorno="columna7";
	    			break;
	    		case 95:
	    			retorno="columna8";
	    			break;
	    		case 96:
	    			retorno="columna9";
	    			break;
	    		case 97:
	    			retorno="columna10";
	    			break;
	    	}
	    	// An unknown code yields an empty name, which GetOrderByMonitor still uses as a header
	    	// name and an order entry.
	    	return retorno;
        }
        
        /// <summary>
        /// Builds "select DISTINCT &lt;projection&gt; &lt;extra columns&gt; from facturas_cabezal
        /// &lt;joins&gt;", where each extra column and its join are added only when columnas holds
        /// the exact, case-sensitive name tested.
        /// </summary>
        private String AgregarJoinQuery(System.Collections.Generic.List<string> columnas, System.Collections.Generic.List<string> proyeccionQuery)
		{
			string retorno="";
			// Each projected column is prefixed by a space and followed by a comma; the trailing
			// comma is removed next.
			foreach(String proyeccion in proyeccionQuery)
			{
				retorno += " " + proyeccion + ",";
			}
			// proyeccionQuery must hold at least one entry; with none the string is empty and
			// Remove receives -1, which throws ArgumentOutOfRangeException.
			retorno=retorno.Remove(retorno.Length-1);
            string consulta = " from facturas_cabezal";
            // Example: projection [facturas_cabezal.fecha, facturas_cabezal.numero] gives "select
            // DISTINCT facturas_cabezal.fecha, facturas_cabezal.numero " here, and with
            // "nombreMoneda" in columnas the next step appends ", monedas.nombre nombreMoneda".
            retorno= "select DISTINCT" + retorno + " ";

            // The LEFT JOINs to monedas and codigos keep cabezal rows that have no match and
            // return a null name for them.
            if(columnas.Contains("nombreMoneda"))
            {
                retorno+=", monedas.nombre nombreMoneda";
                consulta+=" LEFT JOIN monedas ON facturas_cabezal.moneda = monedas.moneda";
            }
            if(columnas.Contains("Vendedor"))
            {
                retorno+=",  cod1.nombre nombreVendedor";
                consulta+=" LEFT JOIN codigos cod1 ON facturas_cabezal.vendedor = cod1.codigo";
            }
            if(columnas.Contains("nombreLocal"))
            {
                retorno+= ",  cod2.nombre nombreLocal";
                consulta+= " LEFT JOIN codigos cod2 ON facturas_cabezal.codLocal = cod2.codigo";
            }
            // The codigos_por_cuenta joins are INNER, so cabezal rows with no matching account
            // code are dropped from the result.
            if(columnas.Contains("CuentaAuxCliente"))
            {
                retorno+=", codCuenta1.tipo CuentaAuxCliente";
                consulta+= " INNER JOIN codigos_por_cuenta codCuenta1 ON facturas_cabezal.cliente = codCuenta1.codigo";
            }
            
            if(columnas.Contains("CuentaAuxVend"))
            {
                retorno+=", codCuenta2.tipo CuentaAuxVend";
                consulta+= " INNER JOIN codigos_por_cuenta codCuenta2 ON facturas_cabezal.vendedor = codCuenta2.codigo";
            }
            
            // Joining line rows can multiply cabezal rows; DISTINCT collapses only rows whose
            // selected values are all equal.
            if(columnas.Contains("servicio"))
            {
                retorno+=", facLinS.servicio Servicio";
                consulta+=" INNER JOIN facturas_linea facLinS ON facLinS.Fecha = facturas_cabezal.Fecha AND facLinS.tipodoc = facturas_cabezal.tipodoc AND facLinS.Numero = facturas_cabezal.numero AND facLinS.codlinea = 'S'";
            }
            // Unidad, Articulo and familia all read from one join to the 'A' lines, so the join is
            // added once when any of the three is requested.
            if(columnas.Contains("Unidad")||columnas.Contains("Articulo")||columnas.Contains("familia"))
            {
            	if(columnas.Contains("Unidad"))
                {
                    retorno+=", facLinA.unidad Unidad";
                }
	            if(columnas.Contains("Articulo"))
	            {
	                retorno+=", facLinA.articulo Articulo";
	            }
	            if(columnas.Contains("familia"))
	            {
	                retorno+=", facLinA.familia familia";
	            }
	            consulta+=" INNER JOIN facturas_linea facLinA ON facLinA.fecha = facturas_cabezal.fecha AND facLinA.tipodoc = facturas_cabezal.tipodoc AND facLinA.numero = facturas_cabezal.numero AND facLinA.codlinea = 'A'";
            }
            
            // The column list and the join list are built separately so that the columns stay
            // before "from" and the joins after it.
            return retorno+consulta;
		}
        
        
        /// <summary>
        /// Reads sort codes ordenc1, ordenc2 and ordenc3 and the direction column ascdes1 from the
        /// reader's current row, so the reader must already be positioned on a row. It returns an "
        /// order by ..." clause for the levels the query projects, or the default fecha, tipodoc,
        /// numero order when none can be sorted in SQL.
        /// </summary>
        private string GetOrderByMonitor(OdbcDataReader reader, OdbcConnection odbcConn, List<string> pProyeccionQuery)
		{
			// Fallback used when no sort code is set or no level is a projected column.
			string retorno=" order by facturas_cabezal.fecha, facturas_cabezal.tipodoc, facturas_cabezal.numero ";
			string orderBy="";
			
			// Only HasRows is checked; reading values also needs the reader to have been advanced
			// with Read.
			if (reader.HasRows)
	        {
				List<string> camposProyeccion = new List<string>();
				List<string> camposDefinidosEnRutina = new List<string>();
				int codigoPadre=0,codigoHijo=0,codigoNieto=0;
				bool flagAgregarAHeader=false;
				string padre="",hijo="",nieto="";
				string ascdespadre="",ascdeshijo="",ascdesnieto="";
				PSIGContracts.Header headerPadre =null;
				PSIGContracts.Header headerHijo =null;
				PSIGContracts.Header headerNieto =null;
				// New headers are numbered from the current header count so their ids follow the
				// existing ones.
				int contadorHeader = res.Cabezal.Count;
				
				// Each sort column is optional; the schema is searched case-insensitively, and a
				// missing column leaves that level at 0, meaning not set. A DBNull value present
				// in the column would make Convert.ToInt32 throw.
				if(reader.GetSchemaTable().Rows.OfType<DataRow>().Any(row => string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "ordenc1"))){codigoPadre=Convert.ToInt32(reader["ordenc1"]);}
                if(reader.GetSchemaTable().Rows.OfType<DataRow>().Any(row => string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "ordenc2"))){codigoHijo=Convert.ToInt32(reader["ordenc2"]);}
                if(reader.GetSchemaTable().Rows.OfType<DataRow>().Any(row => string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "ordenc3"))){codigoNieto=Convert.ToInt32(reader["ordenc3"]);}
                
                // With all three codes at 0 nothing is added and the default order is returned.
                if(codigoPadre!=0 || codigoHijo!=0 || codigoNieto!= 0)
				{
                	if(codigoPadre!=0)
					{
	                	padre=this.FromCodigoToString(codigoPadre, ref camposProyeccion, ref camposDefinidosEnRutina);
	                	
	                	// A null direction becomes the empty string, and the value is trimmed
	                	// before testing.
	                	string columnaAscDesPadre=!(reader["ascdes1"] is System.DBNull)?reader["ascdes1"].ToString().Trim():"";
						// Empty or any text containing an uppercase "A" gives asc; anything else
						// gives desc. For example, "D" gives desc, "A" gives asc, null gives asc,
						// and lowercase "a" gives desc.
						ascdespadre=(!string.IsNullOrEmpty(columnaAscDesPadre)&&!columnaAscDesPadre.Contains("A"))?"desc":"asc";
						
						// A level is sorted in SQL only when the returned name is a column the
						// query projects. For example, code 1 returns "fecha" and the query
						// projects facturas_cabezal.fecha, so it is sorted in SQL. Code 5 returns
						// "estadoMAX" and code 76 returns "Fecha de grabada"; neither matches a
						// projected column, so both go to the header path, as does a column the
						// monitor does not show.
						if(pProyeccionQuery.Contains("facturas_cabezal."+padre))
						{
							orderBy+= " facturas_cabezal." + padre + " " + ascdespadre;
						}
						else
						{
							flagAgregarAHeader=true;
						}
						// The id set here is replaced when the header is actually added below.
						headerPadre = new PSIGContracts.Header(){ NombreColumna=padre, devolver=false, idColumna=contadorHeader};
					}
					if(codigoHijo!=0)
					{
	                	hijo=this.FromCodigoToString(codigoHijo, ref camposProyeccion, ref camposDefinidosEnRutina);
	                	
	                	// This level also reads ascdes1, so all three levels share one direction;
	                	// this value is not trimmed, so a blank string gives desc here while it
	                	// gives asc for the first level.
	                	string columnaAscDesHijo=!(reader["ascdes1"] is System.DBNull)?reader["ascdes1"].ToString():"";
						ascdeshijo=(!string.IsNullOrEmpty(columnaAscDesHijo)&&!columnaAscDesHijo.Contains("A"))?"desc":"asc";
						if(pProyeccionQuery.Contains("facturas_cabezal."+hijo))
						{
							// A comma is needed only when an earlier level was written. For
							// example, with ascdes1 "D", codes 1 and 3 give "
							// facturas_cabezal.fecha desc, facturas_cabezal.numero desc".
							if(codigoPadre!=0 && !string.IsNullOrEmpty(orderBy))
							{
								orderBy+=",";
							}
							orderBy += " facturas_cabezal." + hijo+ " " + ascdeshijo;
						}
						else
						{
							flagAgregarAHeader=true;
						}
						// The second and third headers get no id here; one is assigned only if
						// they are added.
						headerHijo = new PSIGContracts.Header(){ NombreColumna=hijo, devolver=false};
					}
					if(codigoNieto!=0)
					{
	                	nieto=this.FromCodigoToString(codigoNieto, ref camposProyeccion, ref camposDefinidosEnRutina);
	                	
	                	string columnaAscDesNieto=!(reader["ascdes1"] is System.DBNull)?reader["ascdes1"].ToString():"";
						ascdesnieto=(!string.IsNullOrEmpty(columnaAscDesNieto)&&!columnaAscDesNieto.Contains("A"))?"desc":"asc";
						if(pProyeccionQuery.Contains("facturas_cabezal."+nieto))
						{
							// A non-empty orderBy can only come from an earlier level, so the
							// comma goes between levels and never leads the list.
							if(codigoPadre!=0 || codigoHijo!= 0)
							{
								if(!string.IsNullOrEmpty(orderBy))
								{
									orderBy+=",";
								}
							}
							orderBy += " facturas_cabezal." + nieto + " " + ascdesnieto;
						}
						else
						{
							flagAgregarAHeader=true;
						}
						headerNieto = new PSIGContracts.Header(){ NombreColumna=nieto, devolver=false};
					}
					
					// When any single level cannot be sorted in SQL, every set level goes to the
					// header and order lists, including levels already written to orderBy.
					if(flagAgregarAHeader)
					{
						// Cells of columns the query does not project are read through the
						// calculator, as those of a calculated total are, and the query then
						// also selects every header column (GetQueryMonitor).
						if(camposProyeccion.Except(pProyeccionQuery).Any())
						{
							// Set when some column a level needs is not in the query's projection,
							// compared by exact string.
							requiereCampoCalculado = true;
						}
						// Headers are skipped by name if already present. For example, with five
						// existing headers, a new first level gets id 5, a second level already
						// present is skipped, and a new third level gets id 6.
						if(headerPadre!=null && !res.Cabezal.Exists(c => c.NombreColumna == headerPadre.NombreColumna))
						{
							headerPadre.idColumna=contadorHeader;
							contadorHeader++;
							res.Cabezal.Add(headerPadre);
						}
						if(headerHijo!=null && !res.Cabezal.Exists(c => c.NombreColumna == headerHijo.NombreColumna))
						{
							headerHijo.idColumna=contadorHeader;
							contadorHeader++;
							res.Cabezal.Add(headerHijo);
						}
						if(headerNieto!=null && !res.Cabezal.Exists(c => c.NombreColumna == headerNieto.NombreColumna))
						{
							headerNieto.idColumna=contadorHeader;
							contadorHeader++;
							res.Cabezal.Add(headerNieto);
						}
						
						// Entries keep level order and use the mapped names, even for levels that
						// are also sorted in SQL.
						if(codigoPadre!=0)
						{
							gOrden.Add(new OrderClass(){Campo=padre,AscDesc=ascdespadre});
						}
						if(codigoHijo!=0)
						{
							gOrden.Add(new OrderClass(){Campo=hijo,AscDesc=ascdeshijo});
						}
						if(codigoNieto!=0)
						{
							gOrden.Add(new OrderClass(){Campo=nieto,AscDesc=ascdesnieto});
						}
					}
				}
            }
			// An empty orderBy falls back to the default clause, including when the codes were set
			// but no level was projected.
			if(string.IsNullOrEmpty(orderBy))
			{
				orderBy=retorno;
			}
			else
			{
				// The leading space keeps the clause separate from the query text it is appended
				// to; the level text already starts with a space, so the result reads " order by
				// facturas_cabezal....".
				orderBy=" order by "+orderBy;
			}
            return orderBy;
		}
    }
}
