/*
 * Builds a new database on each run, loads its schema and two sequence rows over ODBC, and then
 * calls TipoNumerador and Acciones through one ConnectionClass that wraps the same open
 * connection. The image file is written to disk before Acciones is asked for it.
 */
using System;
using System.Data.Odbc;
using System.IO;
using ConnectionUtils;
using DALDataObject;
using DotNet;
using PSIGContracts;
using Stubs;
using Utils;

// Makes a company database from db/schema.sql on the server named by PGHOST and PGPORT, inserts a
// numbering sequence and reserves its next number through TipoNumerador, then asks the stand-in
// of the actions program for the images of a document.
string servidor = "Driver={PostgreSQL Unicode};Server=" + (Environment.GetEnvironmentVariable("PGHOST") ?? "127.0.0.1") +
    ";Port=" + (Environment.GetEnvironmentVariable("PGPORT") ?? "5432") + ";Uid=postgres;Database=";
// The timestamp suffix gives each run its own database name; two runs in the same second get the
// same name, and then CREATE DATABASE fails.
string empresa = "ejemplo" + DateTime.Now.ToString("yyyyMMddHHmmss");
// CREATE DATABASE runs from the postgres maintenance database because the new database does not
// exist yet; this connection is closed before the new one is opened.
using (OdbcConnection postgres = new OdbcConnection(servidor + "postgres"))
{
    postgres.Open();
    new OdbcCommand("CREATE DATABASE " + empresa, postgres).ExecuteNonQuery();
}

using OdbcConnection conexion = new OdbcConnection(servidor + empresa);
conexion.Open();
// Walks up from the output folder until it finds a folder that holds db/schema.sql. If no ancestor
// has it, GetDirectoryName returns null past the root and Path.Combine throws.
string raiz = AppContext.BaseDirectory;
while (!File.Exists(Path.Combine(raiz, "db", "schema.sql"))) raiz = Path.GetDirectoryName(raiz);
new OdbcCommand(File.ReadAllText(Path.Combine(raiz, "db", "schema.sql")), conexion).ExecuteNonQuery();
new OdbcCommand("INSERT INTO tipo_numerador (docnumera, des, numeracion, local) VALUES ('FAC', 'Facturas contado', 2, 'N')", conexion).ExecuteNonQuery();
// The FAC row with an empty local and ultnro 41; the document asked for below is numbered 42.
new OdbcCommand("INSERT INTO numerador (docnumera, local, ultnro) VALUES ('FAC', '', 41)", conexion).ExecuteNonQuery();

ConnectionClass conexionEmpresa = new ConnectionClass(conexion, TipoBD.PostgreSQL);
// conexionEmpresa wraps the connection that ran the inserts above, so the call reads those rows.
var respuesta = new TipoNumerador(conexion.ConnectionString).ObtenerNumeradoraUtilizar("FAC", "", true, -1, conexionEmpresa);
// Locales[0] needs at least one entry in the answer.
Console.WriteLine("Numerador " + respuesta.Numerador + " (" + respuesta.Descripcion + "): número reservado " + respuesta.Locales[0].Numero);

string repositorio = Directory.CreateTempSubdirectory("repositorio").FullName;
// Points the RepositorioWS setting at the temporary folder; the image is then stored under a
// subfolder named after the database.
Util.SetParametroFromConfig("", "RepositorioWS", repositorio, false);
// The file name joins the date, type and number of the document built below (2024-03-15, FAC, 42).
File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(repositorio, empresa)).FullName, "20240315_FAC_42.jpg"), "imagen");
// The using block disposes ProgramaAcciones once the images have been listed.
using (new ProgramaAcciones(conexion.ConnectionString))
{
    Transaccion documento = new Transaccion { Fecha = new DateTime(2024, 3, 15), TipoDoc = "FAC", Numero = "42" };
    foreach (Media imagen in new Acciones(conexion.ConnectionString).GetIMGTransaccion(documento, conexionEmpresa, empresa))
        Console.WriteLine("Imagen " + imagen.Nombre + ": " + imagen.Archivo.Length + " bytes");
}
