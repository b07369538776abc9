/*
 * Submits a request to the database as rows and then waits for its result. SetAccionesAutomaticas
 * writes one accipar row per variable and then one accimarc row under a generated transaction id.
 * GetAccionesAutomaticas polls accierr for that id and, on success, reads the result variables
 * from accipars. GetArchivosTransaccion turns each result value into a file read from the
 * repository folder. GetIMGTransaccion and GetIMGAsiento run this chain for a Transaccion or an
 * Asiento, adding a Direccion variable so the folder named in the request is the same one the
 * files are read from.
 */
using ConnectionUtils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.IO;
using PSIGContracts;
using System.Threading;

namespace DotNet
{
    public class Acciones: TablasDotNet
    {
        /// <summary>
        /// Shared by every instance and thread in the process; Interlocked.Increment keeps
        /// concurrent calls from getting the same step.
        /// </summary>
        private static int _secuencia = new Random().Next(0, 99);

        /// <summary>
        /// No method here reads the connection string given to the base class: every query runs on
        /// the OdbcConn of the ConnectionClass passed to that method, which must already be open.
        /// </summary>
        public Acciones(string p_connectionString)
            : base(p_connectionString)
        {
            this._AliasTabla = "";
        }  

        /// <summary>
        /// Builds the repository root from the RepositorioWS setting, adds the platform's directory
        /// separator if missing, then adds a folder named from the connection's DSN and the company.
        /// An empty setting makes the last-character check throw.
        /// </summary>
        private string GetPathCarpeta(ConnectionClass pConnectionClass, string pEmpresa)
        {
            Utils.Util _util = new Utils.Util();
            string path = Utils.Util.GetParametroFromWebConfig("RepositorioWS");

            if (path[path.Length - 1] != Path.DirectorySeparatorChar)
            {
                path += Path.DirectorySeparatorChar;
            }

            path += Utils.Util.GetDNSFromConnectionString(pConnectionClass.OdbcConn.ConnectionString, pConnectionClass.TipoBaseDatos, pEmpresa) + Path.DirectorySeparatorChar;
            return path;
        }

        /// <summary>
        /// Uses the same GetPathCarpeta result that GetArchivosTransaccion later joins to each
        /// returned file name, so both sides of the request name the same folder.
        /// </summary>
        private Variable GetParamDireccion(ConnectionClass pConnectionClass, string pEmpresa)
        {
            Variable _var = new Variable();
            _var.Nombre = "Direccion";
            _var.Tipo = "S";
            _var.Valor = this.GetPathCarpeta(pConnectionClass, pEmpresa);
            return _var;
        }

        /// <summary>
        /// All accipar rows are written before the accimarc row, and they share one id. No
        /// transaction wraps the inserts, so a failure part way through leaves the rows already
        /// written.
        /// </summary>
        public string SetAccionesAutomaticas(string pNombreAccion, List<Variable> pVariables, ConnectionClass pConnectionClass)
        {
            string _MARC = "accimarc";
            string _PAR = "accipar";
            string _sql;

            using OdbcCommand _cmd = new OdbcCommand();
            _cmd.Connection = pConnectionClass.OdbcConn;

            // The id is WS plus a timestamp to tenths of a second plus 0 to 98 from a sequence
            // shared by the process, which starts at random: up to 99 calls in the same tenth get
            // different ids.
            string _TRANS = "WS" + DateTime.Now.ToString("ddMMyyHHmmssf") + ((uint)Interlocked.Increment(ref _secuencia) % 99).ToString();
            string _HORA;

            foreach (Variable _item in pVariables)
            {
                _sql = "INSERT INTO " + _PAR + " (transaccion, nombre, tipo, valor) VALUES (?, ?, ?, ?)";
                _cmd.CommandText = _sql;
                // One command is reused for every row, so the previous row's parameters must be
                // cleared before the next ones are added.
                _cmd.Parameters.Clear();
                // ODBC binds the ? placeholders by position and ignores these names, so the Add
                // order must match the column order in the SQL.
                _cmd.Parameters.AddWithValue("@transaccion", _TRANS);
                _cmd.Parameters.AddWithValue("@nombre", _item.Nombre ?? string.Empty);
                _cmd.Parameters.AddWithValue("@tipo", _item.Tipo ?? string.Empty);
                _cmd.Parameters.AddWithValue("@valor", _item.Valor ?? string.Empty);

                _cmd.ExecuteNonQuery();

            }
            _HORA = DateTime.Now.ToString("HHmmssff");

            // The time is inlined as a bare eight-digit number (hours to hundredths); only the
            // date, routine and id go in as parameters.
            _sql = "INSERT  INTO " + _MARC + " (fecha, hora, terminal, rutina, transaccion, tiporutina) VALUES (?, " + _HORA + ", 'WS', ?, ?, 'P-SIG') ";
            _cmd.Parameters.Clear();
            OdbcParameter p1 = new OdbcParameter("@fecha", DateTime.Now.Date);
            // DbType.Date sends only the date part of the value.
            p1.DbType = DbType.Date;
            _cmd.Parameters.Add(p1);
            _cmd.Parameters.AddWithValue("@rutina", pNombreAccion ?? string.Empty);
            _cmd.Parameters.AddWithValue("@transaccion", _TRANS);
            _cmd.CommandText = _sql;
            _cmd.ExecuteNonQuery();

            return _TRANS;
        }

        /// <summary>
        /// Throws on timeout or when accierr reports an error. An empty list comes back only when
        /// accierr shows success and accipars has no rows for the id.
        /// </summary>
        public List<Variable> GetAccionesAutomaticas(string pNumeroTransaccion, ConnectionClass pConnectionClass)
        {
            List<Variable> _ret = new List<Variable>();
            string _PARS = "accipars";

            DateTime _tiempoActual = DateTime.Now;
            TimeSpan _maxTiempo = new TimeSpan(0, 0, 50);
            bool _encontrado = false;
            string _error = string.Empty;
            int i = 0;
            // Sleeps before each check, so the first look comes after 500 ms. The loop ends as
            // soon as any accierr row is found, whether it reports success or an error, or once 50
            // seconds have passed.
            while (((DateTime.Now - _tiempoActual) < _maxTiempo) && !_encontrado)
            {
                Thread.Sleep(500);
                string _Check = GetErrorAccion(pNumeroTransaccion, pConnectionClass, out _encontrado);
                // Only the retorno part before the colon decides failure. For example, ":detalle"
                // counts as success, while "E1:detalle" becomes the error text thrown below.
                if (_encontrado && !string.IsNullOrEmpty(_Check) && !string.IsNullOrEmpty(_Check.Split(':')[0]))
                {
                    _error = _Check;
                }
                i++;
            }

            if (_encontrado && string.IsNullOrEmpty(_error))
            {

                using OdbcCommand _cmd = new OdbcCommand("SELECT * FROM " + _PARS + " WHERE transaccion=?", pConnectionClass.OdbcConn);
                _cmd.Parameters.AddWithValue("@transaccion", pNumeroTransaccion ?? string.Empty);
                using OdbcDataReader _data = _cmd.ExecuteReader();
                while (_data.Read())
                {
                    Variable _var = new Variable();
                    _var.Nombre = _data["nombre"].ToString().Trim();
                    _var.Tipo = _data["tipo"].ToString().Trim();
                    _var.Valor = _data["valor"].ToString().Trim();
                    _ret.Add(_var);
                }

                _data.Dispose();
            }
            else
            {

                if (!_encontrado)
                {
                    throw new Exception("No se obtuvo el archivo: Timeout");
                }
                else
                {
                    throw new Exception(_error);
                }
            }

            return _ret;
        }

        /// <summary>
        /// Looks only at the first accierr row for the id and returns "retorno:datosret" with both
        /// parts trimmed. It returns an empty string, with the out flag false, when no row exists.
        /// </summary>
        private string GetErrorAccion(string pNumeroTransaccion, ConnectionClass pConnectionClass, out bool pEncontroRegistro)
        {
            string _sqlERRS = "accierr";

            using OdbcCommand _cmdErr = new OdbcCommand("SELECT * FROM " + _sqlERRS + " WHERE transaccion=?", pConnectionClass.OdbcConn);
            _cmdErr.Parameters.AddWithValue("@transaccion", pNumeroTransaccion ?? string.Empty);
            using OdbcDataReader _dataErr = _cmdErr.ExecuteReader();
            string _ret = string.Empty;
            if (_dataErr.Read())
            {
                _ret = _dataErr["retorno"].ToString().Trim() + ":" + _dataErr["datosret"].ToString().Trim();
                pEncontroRegistro = true;
            }
            else
            {
                pEncontroRegistro = false;
            }

            _dataErr.Dispose();

            return _ret;
        }

        /// <summary>
        /// Each result variable's Valor is a path relative to the repository folder, and each file
        /// is read whole into memory. Exceptions from polling, missing files, or a Valor with no
        /// extension (empty extension, so Substring(1) throws) end the call without a partial list.
        /// </summary>
        public List<Media> GetArchivosTransaccion(string pNumeroTransaccion, ConnectionClass pConnectionClass, string pEmpresa)
        {
            List<Media> _ret = new List<Media>();

            foreach (Variable _item in GetAccionesAutomaticas(pNumeroTransaccion, pConnectionClass))
            {
                Media _med = new Media();

                string _url = this.GetPathCarpeta(pConnectionClass, pEmpresa) + _item.Valor;
                _med.Archivo = File.ReadAllBytes(_url);
                // Path.GetExtension keeps the leading dot; Substring(1) drops it, so "a/b.pdf"
                // gives "pdf".
                _med.Tipo = Path.GetExtension(_item.Valor).Substring(1);
                _med.Nombre = Path.GetFileName(_item.Valor);
                _ret.Add(_med);
            }
            return _ret;
        }

        public List<Media> GetIMGTransaccion(Transaccion pTransaccion, ConnectionClass pConnectionClass, string pEmpresa)
        {
            DateTime _HoraPerformance = DateTime.Now;
            List<Media> _ret = new List<Media>();
            List<Variable> _Variables = new List<Variable>();
            Variable _v = new Variable();
            _v.Nombre = "FechaFacturas";
            _v.Tipo = "F";
            // Dates are sent as yyyyMMdd text tagged type F, and the number is tagged N; the
            // receiving side reads each value by these Nombre and Tipo pairs.
            _v.Valor = pTransaccion.Fecha.ToString("yyyyMMdd");
            _Variables.Add(_v);
            _v = new Variable();
            _v.Nombre = "TipoDocFacturas";
            _v.Tipo = "S";
            _v.Valor = pTransaccion.TipoDoc;
            _Variables.Add(_v);
            _v = new Variable();
            _v.Nombre = "NumeroFacturas";
            _v.Tipo = "N";
            _v.Valor = pTransaccion.Numero.ToString();
            _Variables.Add(_v);

            _v = this.GetParamDireccion(pConnectionClass, pEmpresa);
            _Variables.Add(_v);

            // The request must be written before polling starts, because the polling looks up rows
            // by the id that this call returns.
            string _id = SetAccionesAutomaticas("VerIMGTransaccion", _Variables, pConnectionClass);
            _ret = GetArchivosTransaccion(_id, pConnectionClass, pEmpresa);

            TimeSpan _tsEnd = DateTime.Now - _HoraPerformance;

            return _ret;
        }

        /// <summary>
        /// Mirrors GetIMGTransaccion, but sends the Asiento's date, Lote and number under the
        /// routine name VerIMGAsiento.
        /// </summary>
        public List<Media> GetIMGAsiento(Asiento pAsiento, ConnectionClass pConnectionClass, string pEmpresa)
        {
            DateTime _HoraPerformance = DateTime.Now;
            List<Media> _ret = new List<Media>();
            List<Variable> _Variables = new List<Variable>();
            Variable _v = new Variable();
            _v.Nombre = "FechaAsiento";
            _v.Tipo = "F";
            _v.Valor = pAsiento.Fecha.ToString("yyyyMMdd");
            _Variables.Add(_v);
            _v = new Variable();
            _v.Nombre = "LoteAsiento";
            _v.Tipo = "S";
            _v.Valor = pAsiento.Lote;
            _Variables.Add(_v);
            _v = new Variable();
            _v.Nombre = "NumeroAsiento";
            _v.Tipo = "N";
            _v.Valor = pAsiento.Numero.ToString();
            _Variables.Add(_v);

            _v = this.GetParamDireccion(pConnectionClass, pEmpresa);
            _Variables.Add(_v);

            string _id = SetAccionesAutomaticas("VerIMGAsiento", _Variables, pConnectionClass);
            _ret = GetArchivosTransaccion(_id, pConnectionClass, pEmpresa);

            TimeSpan _tsEnd = DateTime.Now - _HoraPerformance;

            return _ret;
        }
    }
}
