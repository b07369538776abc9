/*
 * Turns one saved monitor setup into the SQL that selects its documents. It reads the monitor's
 * row from param_monitor, picking up only the columns that exist in the table. It then turns each
 * "desde/hasta" pair into a range condition, treating marker values as open ends. As it goes, it
 * adds LEFT JOINs to the query text as the conditions need them, and pushes ODBC parameters onto
 * the shared command in the same order their "?" placeholders appear. Last, it adds the
 * document-type list from param_monitor_docsele, any XML filters, the WHERE keyword and the
 * monitor's ordering, and returns the finished statement.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Linq;

using ConnectionUtils;

using Psig6Interop;
using UtilesGenerales;
using Utils;
using UtilQuery;
using DBClases;
using Interfaces;


namespace DotNet
{
    public partial class MonitorDotNet : TablasDotNet
    {
        #region Sobreescrituras de funciones del Access

        /// <summary>
        /// Returns the full statement: the caller's base text in query, plus any LEFT JOINs added
        /// here, plus the WHERE clause and the ordering. The caller must run that text with
        /// commandFacturas, because ODBC binds "?" by position and the parameters pushed onto that
        /// command during this call line up with the placeholders in the returned text. The
        /// caller's own query string is not changed, since the parameter is passed by value.
        /// pProyeccionQuery is only handed on to GetOrderByMonitor. psFiltrosXML is optional.
        /// </summary>
        private string GetWhereParamMonitor(
            string strCodMoni, 
            ref OdbcCommand commandFacturas,
            string query,
            ConnectionClass pConnectionClass, 
            string psFiltrosXML,
            List<string> pProyeccionQuery
        )
        {
            // Every AND, OR and range condition below is built through this one helper, and the
            // WHERE body is grown from its results.
            var oUSql = new UtilQuery.UtilQueries();
            var cmd = new OdbcCommand("select * from param_monitor where codmoni = ?",
                pConnectionClass.OdbcConn);
            // A null monitor code is sent as an empty string. That code matches no row, so the
            // method ends in the "not found" exception.
            cmd.Parameters.AddWithValue("@codmoni", strCodMoni ?? "");
            // The reader stays open on the monitor's row until after GetOrderByMonitor has used it
            // further down.
            var dr = cmd.ExecuteReader();
            // Accumulates the WHERE body without the keyword. While it stays empty, no WHERE is
            // appended at the end.
            var q2 = "";

            // qOut and qOut2 are scratch slots. Each holds the condition of one range until it is
            // merged into q2, often two at a time. Each slot is merged before it is reused, which
            // keeps the placeholders in the same order as the parameters added.
            var qOut2 = "";
            // Only the first matching row is used. If there is no row, control goes to the else
            // branch, which throws.
            if (dr.Read())
            {
                
                // A null date means that end of the range is open, so no condition and no
                // parameter are made for it.
                DateTime? fechaDesde = null;
                DateTime? fechaHasta = null;
                // Each optional column is read only when the reader's schema lists it, compared in
                // lowercase, so a param_monitor table without that column keeps the default. If
                // fechaDia is missing or holds "N", the stored date range is used. Any other value
                // puts both ends on today.
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row => 
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "fechadia"))
                    == false ||
                    (dr.GetSchemaTable().Rows.OfType<DataRow>()
                         .Any(row => 
                             string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), 
                                 "fechadia")) && dr["fechaDia"].ToString().Trim().Equals("N")))
                {
                    
                    // Dates are stored as integers. FromDateIntToString turns the integer into
                    // text that DateTime.TryParse can read, and if parsing fails the bound stays
                    // null, which leaves it open.
                    if ((dr.GetSchemaTable().Rows.OfType<DataRow>()
                             .Any(row => 
                                 string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "fechadesde")) &&
                         DateTime.TryParse(Utils.UtilStr.FromDateIntToString(Convert.ToInt32(dr["fechaDesde"].ToString().Trim()), true), out DateTime d)))
                    {
                        fechaDesde = d;
                    }
                    
                    if ((dr.GetSchemaTable().Rows.OfType<DataRow>()
                             .Any(row => 
                                 string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "fechahasta")) &&
                         DateTime.TryParse(Utils.UtilStr.FromDateIntToString(Convert.ToInt32(dr["fechaHasta"].ToString().Trim()), true), out DateTime d2)))
                    {
                        fechaHasta = d2;
                    }
                    
                }
                else
                {
                    // Any fechaDia value other than "N" pins the range to today's date at both
                    // ends and ignores the stored fechaDesde and fechaHasta.
                    fechaDesde = DateTime.Today;
                    fechaHasta = DateTime.Today;
                }

                // An empty string is treated later as an open bound, the same as the "a" and "z"
                // markers.
                string cliDesde = "";
                string cliHasta = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row => 
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "clidesde")))
                {
                    // The value is cast straight to string. TrimEnd strips only the right-hand
                    // padding, so any leading spaces stay in the bound.
                    cliDesde = ((string) dr["cliDesde"]).TrimEnd();
                }

                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row => 
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "clihasta")))
                {
                    cliHasta = ((string) dr["cliHasta"]).TrimEnd();
                }

                // Discounts are read as double and converted to decimal. Later, a value made only
                // of nines makes that end of the range open.
                decimal? dtoGlobalDesde = null;
                decimal? dtoGlobalHasta = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row => 
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "dtoglobaldesde")))
                {
                    // Util.GetDouble reads the column by name, and the result becomes the lower
                    // bound of the global discount.
                    dtoGlobalDesde = Convert.ToDecimal(Utils.Util.GetDouble(dr, "dtoGlobalDesde"));
                }

                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row => 
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "dtoglobalhasta")))
                {
                    dtoGlobalHasta = Convert.ToDecimal(Utils.Util.GetDouble(dr, "dtoGlobalHasta"));
                }
                // Vendor code bounds are read the same way as the client bounds, with right-side
                // padding stripped.
                string vendDesde = "";
                string vendHasta = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row => 
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "venddesde")))
                {
                    vendDesde = ((string) dr["vendDesde"]).TrimEnd();
                }
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row => 
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "vendhasta")))
                {
                    vendHasta = ((string) dr["vendHasta"]).TrimEnd();
                }

                // Due-date bounds go through Util.GetInt instead of Convert.ToInt32 on the column
                // text. A date that doesn't parse leaves the bound null.
                DateTime? venc1Desde = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row => 
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "vto1desde")) &&
                    DateTime.TryParse(Utils.UtilStr.FromDateIntToString(Utils.Util.GetInt(dr, "vto1desde"), true), out DateTime d3))
                {
                    venc1Desde = d3;
                }
                // Upper bound of the first due date. A parsed year of 9999 is dropped later as "no
                // limit".
                DateTime? venc1Hasta = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row => 
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "vto1hasta"))  &&
                    DateTime.TryParse(Utils.UtilStr.FromDateIntToString(Utils.Util.GetInt(dr, "vto1hasta"), true), out DateTime d1))
                {
                    venc1Hasta = d1;
                }

                // Second due-date bounds, read and parsed the same way as the first.
                DateTime? venc2Desde = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "vto2desde")) &&
                    DateTime.TryParse(Utils.UtilStr.FromDateIntToString(Utils.Util.GetInt(dr, "vto2desde"), true), out DateTime d5))
                {
                    venc2Desde = d5;
                }
                DateTime? venc2Hasta = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "vto2hasta")) &&
                    DateTime.TryParse(Utils.UtilStr.FromDateIntToString(Utils.Util.GetInt(dr, "vto2hasta"), true), out DateTime d6))
                {
                    venc2Hasta = d6;
                }

                // Record-date ("fgrab") bounds. They use the same integer-date conversion and the
                // same open-on-failure rule.
                DateTime? fgrabDesde = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "fgrabdesde")) &&
                    DateTime.TryParse(Utils.UtilStr.FromDateIntToString(Utils.Util.GetInt(dr, "fgrabDesde"), true), out DateTime d7))
                {
                    fgrabDesde = d7;
                }
                DateTime? fgrabHasta = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "fgrabhasta")) &&
                    DateTime.TryParse(Utils.UtilStr.FromDateIntToString(Utils.Util.GetInt(dr, "fgrabHasta"), true), out DateTime d8))
                {
                    fgrabHasta = d8;
                }

                // The hour is kept as a plain integer, for example 830 or 1745.
                int? horaDesde = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                    .Any(row =>
                        string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "horadesde")))
                {
                    horaDesde = Utils.Util.GetInt(dr, "horaDesde");
                }

                int? horaHasta = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                    .Any(row =>
                        string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "horahasta")))
                {
                    horaHasta = Utils.Util.GetInt(dr, "horaHasta");
                }
                // 0 as the start and 2359 as the end cover the whole day, so they are cleared to
                // null and make no condition. For example, 0 to 2359 filters nothing, while 0 to
                // 1200 keeps only the upper bound 1200.
                if (horaDesde != null)
                {
                    if (horaDesde.Value == 0)
                    {
                        horaDesde = null;
                    }
                }
                if (horaHasta != null)
                {
                    if (horaHasta.Value == 2359)
                    {
                        horaHasta = null;
                    }
                }

                // Passbook ("libreta") bounds, read as padded strings.
                string libDesde = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "libretadesde")))
                {
                    libDesde = ((string) dr["libretaDesde"]).TrimEnd();
                }
                string libHasta = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "libretahasta")))
                {
                    libHasta = ((string) dr["libretaHasta"]).TrimEnd();
                }

                // Store ("local") code bounds, read from the localDesde and localHasta columns.
                string codLocalDesde = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "localdesde")))
                {

                    codLocalDesde = ((string) dr["localDesde"]).TrimEnd();
                }
                string codLocalHasta = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "localhasta")))
                {
                    codLocalHasta = ((string) dr["localHasta"]).TrimEnd();
                }

                // Header document number bounds, read with Convert.ToInt64. The line-level number
                // further down is a separate decimal range.
                long? numDocDesde = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "nrodocdesde")))
                {
                    numDocDesde = Convert.ToInt64(dr["nroDocDesde"]);
                }
                long? numDocHasta = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "nrodochasta")))
                {
                    numDocHasta = Convert.ToInt64(dr["nroDocHasta"]);
                }

                // Currency bounds, compared later on the main table alias.
                string monDesde = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "monedesde")))
                {
                    monDesde = ((string) dr["moneDesde"]).TrimEnd();
                }
                string monHasta = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "monehasta")))
                {
                    monHasta = ((string) dr["moneHasta"]).TrimEnd();
                }

                // Client account bounds. If either is set, a join to codigos_por_cuenta is added
                // below.
                string ctaCliDesde = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "ctaclidesde")))
                {
                    ctaCliDesde = ((string) dr["ctaCliDesde"]).TrimEnd();
                }
                string ctaCliHasta = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "ctaclihasta")))
                {
                    ctaCliHasta = ((string) dr["ctaCliHasta"]).TrimEnd();
                }

                // Vendor account bounds. If either is set, a second join to codigos_por_cuenta is
                // added below.
                string ctaVendDesde = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "ctavenddesde")))
                {
                    ctaVendDesde = ((string) dr["ctaVendDesde"]).TrimEnd();
                }
                string ctaVendHasta = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "ctavendhasta")))
                {
                    ctaVendHasta = ((string) dr["ctaVendHasta"]).TrimEnd();
                }

                // Payment method bounds.
                string fpagDesde = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "fpagdesde")))
                {
                    fpagDesde = ((string) dr["fpagDesde"]).TrimEnd();
                }
                string fpagHasta = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "fpaghasta")))
                {
                    fpagHasta = ((string) dr["fpagHasta"]).TrimEnd();
                }

                // Operator bounds. The reader is indexed by name, and the check above matched the
                // column case-insensitively.
                string opeDesde = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "operadesde")))
                {
                    opeDesde = ((string) dr["OperaDesde"]).TrimEnd();
                }
                string opeHasta = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "operahasta")))
                {
                    opeHasta = ((string) dr["operaHasta"]).TrimEnd();
                }

                // Service bounds. They are compared against a line join limited to codlinea 'S'.
                string serviDesde = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "servidesde")))
                {
                    serviDesde = ((string) dr["serviDesde"]).TrimEnd();
                }
                string serviHasta = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "servihasta")))
                {
                    serviHasta = ((string) dr["serviHasta"]).TrimEnd();
                }

                // Unit bounds. They are compared on the facLinA line join.
                string uniDesde = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "unidaddesde")))
                {
                    uniDesde = ((string) dr["unidadDesde"]).TrimEnd();
                }
                string uniHasta = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "unidadhasta")))
                {
                    uniHasta = ((string) dr["unidadHasta"]).TrimEnd();
                }

                // Article bounds. They are compared on the facLinA line join.
                string artiDesde = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "artidesde")))
                {
                    artiDesde = ((string) dr["artiDesde"]).TrimEnd();
                }
                string artiHasta = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "artihasta")))
                {
                    artiHasta = ((string) dr["artiHasta"]).TrimEnd();
                }

                // Line discount bounds. The table alias they are compared on is chosen at the end,
                // from the line joins already present.
                decimal? dtoLinDesde = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "dtolindesde")))
                {
                    dtoLinDesde = Convert.ToDecimal(Utils.Util.GetDouble(dr, "dtoLinDesde"));
                }
                decimal? dtoLinHasta = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "dtolinhasta")))
                {
                    dtoLinHasta = Convert.ToDecimal(Utils.Util.GetDouble(dr, "dtoLinHasta"));
                }

                // Product family bounds, compared on facLinA.
                string fliaDesde = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "fliadesde")))
                {
                    fliaDesde = ((string) dr["fliaDesde"]).TrimEnd();
                }
                string fliaHasta = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "fliahasta")))
                {
                    fliaHasta = ((string) dr["fliaHasta"]).TrimEnd();
                }

                // Fulfilment filter code. The values 1 to 6 pick a combination of the cumplido
                // flags in the switch below, and any other value adds nothing.
                int? filtroEst = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "filtroestado")))
                {
                    filtroEst = Utils.Util.GetInt(dr, "filtroEstado");
                }

                // Range strings for auxiliary data. They are handed unparsed to
                // GetWhereFiltroDatoAux, once for each of the two columns.
                string rangosDatoAux = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "rangosdatoaux")))
                {
                    rangosDatoAux = Utils.Util.GetStr(dr, "rangosDatoAux", false);
                }

                string rangosFDatoAux = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "rangosfdatoaux")))
                {
                    rangosFDatoAux = Utils.Util.GetStr(dr, "rangosFDatoAux", false);
                }

                // State ranges. Only the fourth character is used, for the cancelled ("anulada")
                // filter.
                string estRangos = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "estad")))
                {
                    estRangos = Utils.Util.GetStr(dr, "estad", false);
                }

                // Batch due-date bounds. They use Convert.ToInt32 on the trimmed text, like the
                // main date, and need the facLinA join.
                DateTime? vtoPartDesde = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "vtopartdesde")) &&
                    DateTime.TryParse(Utils.UtilStr.FromDateIntToString(Convert.ToInt32(dr["vtoPartDesde"].ToString().Trim()), true), out DateTime d9))
                {
                    vtoPartDesde = d9;
                }
                DateTime? vtoPartHasta = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "vtoparthasta")) &&
                    DateTime.TryParse(Utils.UtilStr.FromDateIntToString(Convert.ToInt32(dr["vtoPartHasta"].ToString().Trim()), true), out DateTime d10))
                {
                    vtoPartHasta = d10;
                }

                // Batch ("partida") code bounds, compared on facLinA.
                string partidaDesde = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "partidadesde")))
                {
                    partidaDesde = ((string) dr["partidaDesde"]).TrimEnd();
                }
                string partidaHasta = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "partidahasta")))
                {
                    partidaHasta = ((string) dr["partidaHasta"]).TrimEnd();
                }

                // Price bounds, read directly as decimal with Util.GetDecimal.
                decimal? precioDesde = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "preciodesde")))
                {
                    precioDesde = Utils.Util.GetDecimal(dr, "precioDesde");
                }
                decimal? precioHasta = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "preciohasta")))
                {
                    precioHasta = Utils.Util.GetDecimal(dr, "precioHasta");
                }

                // Link number bounds. They are compared on facturas_enlaces, which is joined only
                // when a bound applies.
                decimal? enlaDesde = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "enladesde")))
                {
                    enlaDesde = Convert.ToDecimal(Utils.Util.GetDouble(dr, "enlaDesde"));
                }
                decimal? enlaHasta = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "enlahasta")))
                {
                    enlaHasta = Convert.ToDecimal(Utils.Util.GetDouble(dr, "enlaHasta"));
                }

                // Link document type bounds, read from the tEnlaDesde and tEnlaHasta columns.
                string tipoEnlaceDesde = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "tenladesde")))
                {
                    tipoEnlaceDesde = ((string) dr["tEnlaDesde"]).TrimEnd();
                }

                string tipoEnlaceHasta = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "tenlahasta")))
                {
                    tipoEnlaceHasta = ((string) dr["tEnlaHasta"]).TrimEnd();
                }

                // Link date bounds. They need the facturas_enlaces join and follow the year-9999
                // rule for the upper end.
                DateTime? fechaEnlaceDesde = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "fenladesde")) &&
                    DateTime.TryParse(Utils.UtilStr.FromDateIntToString(Convert.ToInt32(dr["fEnlaDesde"].ToString().Trim()), true), out DateTime d11))
                {
                    fechaEnlaceDesde = d11;
                }

                DateTime? fechaEnlaceHasta = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "fenlahasta")) &&
                    DateTime.TryParse(Utils.UtilStr.FromDateIntToString(Convert.ToInt32(dr["fEnlaHasta"].ToString().Trim()), true), out DateTime d12))
                {
                    fechaEnlaceHasta = d12;
                }

                // Line quantity bounds, compared on facLinA.
                decimal? cantDesde = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "cantidaddesde")))
                {
                    cantDesde = Utils.Util.GetDecimal(dr, "cantidadDesde");
                }

                decimal? cantHasta = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "cantidadhasta")))
                {
                    cantHasta = Utils.Util.GetDecimal(dr, "cantidadHasta");
                }

                // Initial quantity bounds, compared on facLinA.
                decimal? cantIniDesde = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "cantidadinidesde")))
                {
                    cantIniDesde = Utils.Util.GetDecimal(dr, "cantidadIniDesde");
                }

                decimal? cantIniHasta = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "cantidadinihasta")))
                {
                    cantIniHasta = Utils.Util.GetDecimal(dr, "cantidadIniHasta");
                }

                // Line commission bounds. The upper bound also treats 0 as open, and the lower
                // bound does not.
                decimal? comilinDesde = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "comilindesde")))
                {
                    comilinDesde = Utils.Util.GetDecimal(dr, "comilinDesde");
                }

                decimal? comilinHasta = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "comilinhasta")))
                {
                    comilinHasta = Utils.Util.GetDecimal(dr, "comilinHasta");
                }

                // Delivery date bounds, compared on facLinA.
                DateTime? fechaEntregaDesde = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "fechaentregadesde")) &&
                    DateTime.TryParse(Utils.UtilStr.FromDateIntToString(Convert.ToInt32(dr["fechaEntregaDesde"].ToString().Trim()), true), out DateTime d13))
                {
                    fechaEntregaDesde = d13;
                }

                DateTime? fechaEntregaHasta = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "fechaentregahasta")) &&
                    DateTime.TryParse(Utils.UtilStr.FromDateIntToString(Convert.ToInt32(dr["fechaEntregaHasta"].ToString().Trim()), true), out DateTime d14))
                {
                    fechaEntregaHasta = d14;
                }

                // Category ("rubro") bounds, compared on facLinA.
                string rubroDesde = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "rubrodesde")))
                {
                    rubroDesde = ((string) dr["rubroDesde"]).TrimEnd();
                }

                string rubroHasta = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "rubrohasta")))
                {
                    rubroHasta = ((string) dr["rubroHasta"]).TrimEnd();
                }

                // Line-level document number, read from nroDocEnDesde and nroDocEnHasta. It is
                // separate from the header numDoc range read above.
                decimal? nroDocDesde = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "nrodocendesde")))
                {
                    nroDocDesde = Utils.Util.GetDecimal(dr, "nroDocEnDesde");
                }

                decimal? nroDocHasta = null;
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "nrodocenhasta")))
                {
                    nroDocHasta = Utils.Util.GetDecimal(dr, "nroDocEnHasta");
                }

                // Extension ranges. They are handed unparsed to GetWhereFiltroRangoExtension,
                // which may also add joins.
                string rangosExtension = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "rangosextension")))
                {
                    rangosExtension = Utils.Util.GetStr(dr, "rangosExtension", false);
                }

                // Operator ranges. They are handed unparsed to GetWhereRangoOperador.
                string rangosOperador = "";
                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                        .Any(row =>
                            string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "rangooperador")))
                {
                    rangosOperador = Utils.Util.GetStr(dr, "rangoOperador", false);
                }

                if (dr.GetSchemaTable().Rows.OfType<DataRow>()
                    .Any(row =>
                        string.Equals(row["ColumnName"].ToString().ToLowerInvariant(), "rutinac")))
                {

                    // This value is stored on the shared res object instead of becoming part of
                    // the WHERE text.
                    res.rutinaCarga = dr["rutinaC"].ToString().TrimEnd();
                }

                // Cuentas de cliente
                if (ctaCliDesde.TrimEnd().Replace("a", "").Length == 0)
                {
                    // A lower bound made only of "a" characters, or empty, means "from the start",
                    // so it is cleared. For example, "aaaa  " becomes "aaaa" after TrimEnd and ""
                    // after Replace, which leaves that end open.
                    ctaCliDesde = "";
                }
                if (ctaCliHasta.TrimEnd().Replace("z", "").Length == 0)
                {
                    // An upper bound made only of "z" characters, or empty, means "to the end", so
                    // it is cleared.
                    ctaCliHasta = "";
                }
                // The join is added only when its alias text is not already somewhere in the query
                // and a real bound exists. The check is a plain substring search on the whole
                // query text.
                if (!query.Contains("codCuenta1"))
                {
                    if (ctaCliDesde != "" || ctaCliHasta != "")
                    {
                        // Joins the account codes on the document's client under alias codCuenta1.
                        // The range below is applied to that alias.
                        query += " LEFT JOIN codigos_por_cuenta codCuenta1 ON facturas_cabezal.cliente = codCuenta1.codigo";
                    }
                }
                // The ParamValue carries the string value itself rather than "?", so no
                // OdbcParameter is added for this range. An empty value leaves that end open.
                var ctaCliDesdeParam = new UtilQuery.ParamValue { Name = "tipo", StrValue = ctaCliDesde, Tipo = typeof(string), Value = ctaCliDesde };
                var ctaCliHastaParam = new UtilQuery.ParamValue { Name = "tipo", StrValue = ctaCliHasta, Tipo = typeof(string), Value = ctaCliHasta };
                // The client account condition waits in qOut and is merged together with the
                // vendor account condition.
                string qOut = oUSql.ConcatDesdeHastaWithAnd("codCuenta1", ctaCliDesdeParam, ctaCliHastaParam);

                // Cuentas de vendedor
                if (ctaVendDesde.Trim().Replace("a", "").Length == 0)
                {
                    // Same "a" marker rule as the client account, but using Trim, so leading
                    // spaces are also removed before the test.
                    ctaVendDesde = "";
                }
                if (ctaVendHasta.Trim().Replace("z", "").Length == 0)
                {
                    ctaVendHasta = "";
                }
                if (!query.Contains("codCuenta2"))
                {
                    if (ctaVendDesde != "" || ctaVendHasta != "")
                    {
                        // A second copy of the same table, joined on the vendor under alias
                        // codCuenta2, so the two account ranges do not clash.
                        query += " LEFT JOIN codigos_por_cuenta codCuenta2 ON facturas_cabezal.vendedor = codCuenta2.codigo";
                    }
                }
                var ctaVendDesdeParam = new UtilQuery.ParamValue { Name = "tipo", StrValue = ctaVendDesde, Tipo = typeof(string), Value = ctaVendDesde };
                var ctaVendHastaParam = new UtilQuery.ParamValue { Name = "tipo", StrValue = ctaVendHasta, Tipo = typeof(string), Value = ctaVendHasta };
                qOut2 = oUSql.ConcatDesdeHastaWithAnd("codCuenta2", ctaVendDesdeParam, ctaVendHastaParam);
                // Adds both account conditions to q2 in one AND group. Either one may be empty.
                q2 = oUSql.ConcatStrWithAnd(q2, oUSql.ConcatStrWithAnd(qOut, qOut2));

                // Forma de pago
                if (fpagDesde.Trim().Replace("a", "").Length == 0)
                {
                    fpagDesde = "";
                }
                if (fpagHasta.Trim().Replace("z", "").Length == 0)
                {
                    fpagHasta = "";
                }
                var fpagDesdeParam = new UtilQuery.ParamValue { Name = "formapago", StrValue = fpagDesde, Tipo = typeof(string), Value = fpagDesde };
                var fpagHastaParam = new UtilQuery.ParamValue { Name = "formapago", StrValue = fpagHasta, Tipo = typeof(string), Value = fpagHasta };
                // The payment method condition waits in qOut2 so it can be merged together with
                // the operator condition.
                qOut2 = oUSql.ConcatDesdeHastaWithAnd(_AliasTabla, fpagDesdeParam, fpagHastaParam);

                // Operador
                if (opeDesde.TrimEnd().Replace("a", "").Length == 0)
                {
                    opeDesde = "";
                }
                if (opeHasta.TrimEnd().Replace("z", "").Length == 0)
                {
                    opeHasta = "";
                }
                var opeDesdeParam = new UtilQuery.ParamValue { Name = "operador", StrValue = opeDesde, Tipo = typeof(string), Value = opeDesde };
                var opeHastaParam = new UtilQuery.ParamValue { Name = "operador", StrValue = opeHasta, Tipo = typeof(string), Value = opeHasta };
                qOut = oUSql.ConcatDesdeHastaWithAnd(_AliasTabla, opeDesdeParam, opeHastaParam);
                // Merges operator and payment method into q2. Neither of them adds an ODBC
                // parameter.
                q2 = oUSql.ConcatStrWithAnd(q2, oUSql.ConcatStrWithAnd(qOut, qOut2));

                // Fecha
                UtilQuery.ParamValue fechaDesdeParam = null;
                if (fechaDesde.HasValue)
                {
                    // The parameter is added to the command just before its condition is built,
                    // and conditions are merged in the same order. That keeps the order of
                    // Parameters.Add equal to the order of "?" in the text, which ODBC relies on
                    // when binding by position.
                    var fechaDesdeOdbc = new OdbcParameter("@fechaDesde", OdbcType.DateTime);
                    fechaDesdeOdbc.Value = fechaDesde;
                    commandFacturas.Parameters.Add(fechaDesdeOdbc);
                    // A StrValue of "?" puts a placeholder in the condition text. The real date
                    // travels in the OdbcParameter added just above.
                    fechaDesdeParam = new UtilQuery.ParamValue { Name = "fecha", StrValue = "?", Tipo = typeof(int), Value = fechaDesde };
                }
                UtilQuery.ParamValue fechaHastaParam = null;
                if (fechaHasta.HasValue)
                {
                    // A year of 9999 marks an upper bound with no limit. Neither a parameter nor a
                    // condition is made, so the range stays open at the top.
                    if (fechaHasta.Value.Year != 9999)
                    {
                        var fechaHastaOdbc = new OdbcParameter("@fechaHasta", OdbcType.DateTime);
                        fechaHastaOdbc.Value = fechaHasta;
                        commandFacturas.Parameters.Add(fechaHastaOdbc);
                        fechaHastaParam = new UtilQuery.ParamValue { Name = "fecha", StrValue = "?", Tipo = typeof(int), Value = fechaHasta };
                    }
                }
                // ConcatDesdeHastaWithAnd is not given the command, so it cannot add parameters of
                // its own. Only the adds made here in this method line up with the placeholders.
                qOut = oUSql.ConcatDesdeHastaWithAnd(_AliasTabla, fechaDesdeParam, fechaHastaParam);

                // Cliente
                if (cliDesde.TrimEnd().Replace("a", "").Length == 0)
                {
                    // Client range, using the same "a"/"z" marker rule. It is merged together with
                    // the date condition held in qOut.
                    cliDesde = "";
                }
                if (cliHasta.TrimEnd().Replace("z", "").Length == 0)
                {
                    cliHasta = "";
                }
                var cliDesdeParam = new UtilQuery.ParamValue { Name = "cliente", StrValue = cliDesde, Tipo = typeof(string), Value = cliDesde };
                var cliHastaParam = new UtilQuery.ParamValue { Name = "cliente", StrValue = cliHasta, Tipo = typeof(string), Value = cliHasta };
                qOut2 = oUSql.ConcatDesdeHastaWithAnd(_AliasTabla, cliDesdeParam, cliHastaParam);
                // The date placeholders go into q2 ahead of the later ones, matching the order in
                // which their parameters were added.
                q2 = oUSql.ConcatStrWithAnd(q2, oUSql.ConcatStrWithAnd(qOut, qOut2));

                // Descuento global
                UtilQuery.ParamValue dtoGlobalDesdeParam = null;
                // A numeric end is open when its text, with nines, dots, commas and the minus
                // removed, is empty. For example, 99.99 and -999 are open, 0 becomes "0" and is a
                // real bound, and 12.5 becomes "125" and is a real bound.
                if (dtoGlobalDesde.HasValue && dtoGlobalDesde.ToString().Replace("9", "").Replace(".", "").Replace(",", "").Replace("-", "").Length != 0)
                {
                    // The decimal is sent as an ODBC Double parameter.
                    var dtoGlobalDesdeOdbc = new OdbcParameter("@dtoGlobalDesde", OdbcType.Double);
                    dtoGlobalDesdeOdbc.Value = dtoGlobalDesde;
                    commandFacturas.Parameters.Add(dtoGlobalDesdeOdbc);
                    dtoGlobalDesdeParam = new UtilQuery.ParamValue { Name = "dtoglobal", StrValue = "?", Tipo = typeof(int), Value = dtoGlobalDesde };
                }
                UtilQuery.ParamValue dtoGlobalHastaParam = null;
                if (dtoGlobalHasta.HasValue && dtoGlobalHasta.ToString().Replace("9", "").Replace(".", "").Replace(",", "").Replace("-", "").Length != 0)
                {
                    var dtoGlobalHastaOdbc = new OdbcParameter("@dtoGlobalHasta", OdbcType.Double);
                    dtoGlobalHastaOdbc.Value = dtoGlobalHasta;
                    commandFacturas.Parameters.Add(dtoGlobalHastaOdbc);
                    dtoGlobalHastaParam = new UtilQuery.ParamValue { Name = "dtoglobal", StrValue = "?", Tipo = typeof(int), Value = dtoGlobalHasta };
                }
                // The global discount condition waits in qOut so it can be paired with the vendor
                // range.
                qOut = oUSql.ConcatDesdeHastaWithAnd(_AliasTabla, dtoGlobalDesdeParam, dtoGlobalHastaParam);

                // Vendedor
                if (vendDesde.TrimEnd().Replace("a", "").Length == 0)
                {
                    // Vendor range, using the "a"/"z" marker rule.
                    vendDesde = "";
                }
                if (vendHasta.TrimEnd().Replace("z", "").Length == 0)
                {
                    vendHasta = "";
                }
                var vendDesdeParam = new UtilQuery.ParamValue { Name = "vendedor", StrValue = vendDesde, Tipo = typeof(string), Value = vendDesde };
                var vendHastaParam = new UtilQuery.ParamValue { Name = "vendedor", StrValue = vendHasta, Tipo = typeof(string), Value = vendHasta };
                qOut2 = oUSql.ConcatDesdeHastaWithAnd(_AliasTabla, vendDesdeParam, vendHastaParam);
                // Merges the global discount (with its placeholders) and the vendor range. The
                // discount parameters were added just before.
                q2 = oUSql.ConcatStrWithAnd(q2, oUSql.ConcatStrWithAnd(qOut, qOut2));

                // Vencimiento 1
                UtilQuery.ParamValue venc1DesdeParam = null;
                // First due date. Its parameters follow those of the global discount in the
                // command.
                if (venc1Desde.HasValue)
                {
                    var venc1DesdeOdbc = new OdbcParameter("@vto1desde", OdbcType.DateTime);
                    venc1DesdeOdbc.Value = venc1Desde;
                    commandFacturas.Parameters.Add(venc1DesdeOdbc);
                    venc1DesdeParam = new UtilQuery.ParamValue { Name = "venc1", StrValue = "?", Tipo = typeof(int), Value = venc1Desde };
                }
                UtilQuery.ParamValue venc1HastaParam = null;
                if (venc1Hasta.HasValue)
                {
                    // A year of 9999 leaves the first due date open at the top.
                    if (venc1Hasta.Value.Year != 9999)
                    {
                        var venc1HastaOdbc = new OdbcParameter("@vto1hasta", OdbcType.DateTime);
                        venc1HastaOdbc.Value = venc1Hasta;
                        commandFacturas.Parameters.Add(venc1HastaOdbc);
                        venc1HastaParam = new UtilQuery.ParamValue { Name = "venc1", StrValue = "?", Tipo = typeof(int), Value = venc1Hasta };
                    }
                }
                // The first due-date condition waits in qOut and is paired with the record date.
                qOut = oUSql.ConcatDesdeHastaWithAnd(_AliasTabla, venc1DesdeParam, venc1HastaParam);

                // Fecha de grabacion
                UtilQuery.ParamValue fgrabDesdeParam = null;
                UtilQuery.ParamValue fgrabHastaParam = null;
                // Record date bounds, with placeholders added in desde-then-hasta order.
                if (fgrabDesde.HasValue)
                {
                    var fgrabDesdeOdbc = new OdbcParameter("@fgrabDesde", OdbcType.DateTime);
                    fgrabDesdeOdbc.Value = fgrabDesde;
                    commandFacturas.Parameters.Add(fgrabDesdeOdbc);
                    fgrabDesdeParam = new UtilQuery.ParamValue { Name = "fechagrab", StrValue = "?", Tipo = typeof(int), Value = fgrabDesde };
                }
                if (fgrabHasta.HasValue)
                {
                    // A year of 9999 leaves the record date open at the top.
                    if (fgrabHasta.Value.Year != 9999)
                    {
                        var fgrabHastaOdbc = new OdbcParameter("@fgrabHasta", OdbcType.DateTime);
                        fgrabHastaOdbc.Value = fgrabHasta;
                        commandFacturas.Parameters.Add(fgrabHastaOdbc);
                        fgrabHastaParam = new UtilQuery.ParamValue { Name = "fechagrab", StrValue = "?", Tipo = typeof(int), Value = fgrabHasta };
                    }
                }
                qOut2 = oUSql.ConcatDesdeHastaWithAnd(_AliasTabla, fgrabDesdeParam, fgrabHastaParam);
                // Merges the first due date and the record date in the same order as their
                // parameters.
                q2 = oUSql.ConcatStrWithAnd(q2, oUSql.ConcatStrWithAnd(qOut, qOut2));

                // Hora
                UtilQuery.ParamValue horaDesdeParam = null;
                // Hours go into the text as digits, for example 830 becomes "830". No
                // OdbcParameter is made for them.
                if (horaDesde.HasValue)
                {
                    horaDesdeParam = new UtilQuery.ParamValue { Name = "hora", StrValue = horaDesde.ToString(), Tipo = typeof(int), Value = horaDesde };
                }
                UtilQuery.ParamValue horaHastaParam = null;
                if (horaHasta.HasValue)
                {
                    horaHastaParam = new UtilQuery.ParamValue { Name = "hora", StrValue = horaHasta.ToString(), Tipo = typeof(int), Value = horaHasta };
                }
                // The hour condition waits in qOut and is paired with the passbook range.
                qOut = oUSql.ConcatDesdeHastaWithAnd(_AliasTabla, horaDesdeParam, horaHastaParam);

                // Libreta
                if (libDesde.TrimEnd().Replace("a", "").Length == 0)
                {
                    // Passbook range, using the "a"/"z" marker rule.
                    libDesde = "";
                }
                if (libHasta.TrimEnd().Replace("z", "").Length == 0)
                {
                    libHasta = "";
                }
                var libDesdeParam = new UtilQuery.ParamValue { Name = "libreta", StrValue = libDesde, Tipo = typeof(string), Value = libDesde };
                var libHastaParam = new UtilQuery.ParamValue { Name = "libreta", StrValue = libHasta, Tipo = typeof(string), Value = libHasta };
                // The passbook condition waits in qOut2. It has no placeholders, like the hour
                // condition.
                qOut2 = oUSql.ConcatDesdeHastaWithAnd(_AliasTabla, libDesdeParam, libHastaParam);

                // Vencimiento 2
                UtilQuery.ParamValue venc2DesdeParam = null;
                UtilQuery.ParamValue venc2HastaParam = null;
                if (venc2Desde.HasValue)
                {
                    // The second due-date parameters are added before the hour and passbook
                    // conditions are merged. Order still holds, because neither of those two holds
                    // a "?".
                    var venc2DesdeOdbc = new OdbcParameter("@vto2desde", OdbcType.DateTime);
                    venc2DesdeOdbc.Value = venc2Desde;
                    commandFacturas.Parameters.Add(venc2DesdeOdbc);
                    venc2DesdeParam = new UtilQuery.ParamValue { Name = "venc2", StrValue = "?", Tipo = typeof(int), Value = venc2Desde };
                }
                if (venc2Hasta.HasValue)
                {
                    // A year of 9999 leaves the second due date open at the top.
                    if (venc2Hasta.Value.Year != 9999)
                    {
                        var venc2HastaOdbc = new OdbcParameter("@vto2hasta", OdbcType.DateTime);
                        venc2HastaOdbc.Value = venc2Hasta;
                        commandFacturas.Parameters.Add(venc2HastaOdbc);
                        venc2HastaParam = new UtilQuery.ParamValue { Name = "venc2", StrValue = "?", Tipo = typeof(int), Value = venc2Hasta };
                    }
                }
                // Adds the hour and passbook conditions before the second due date, so q2 holds
                // them in the same order the code built them.
                q2 = oUSql.ConcatStrWithAnd(q2, oUSql.ConcatStrWithAnd(qOut, qOut2));
                qOut = oUSql.ConcatDesdeHastaWithAnd(_AliasTabla, venc2DesdeParam, venc2HastaParam);
                // The second due date is merged alone. Its placeholders line up with the two
                // parameters added just above.
                q2 = oUSql.ConcatStrWithAnd(q2, qOut);

                // Local
                if (codLocalDesde.TrimEnd().Replace("a", "").Length == 0)
                {
                    // Store range, using the "a"/"z" marker rule.
                    codLocalDesde = "";
                }
                if (codLocalHasta.TrimEnd().Replace("z", "").Length == 0)
                {
                    codLocalHasta = "";
                }
                var codLocalDesdeParam = new UtilQuery.ParamValue { Name = "codlocal", StrValue = codLocalDesde, Tipo = typeof(string), Value = codLocalDesde };
                var codLocalHastaParam = new UtilQuery.ParamValue { Name = "codlocal", StrValue = codLocalHasta, Tipo = typeof(string), Value = codLocalHasta };
                qOut = oUSql.ConcatDesdeHastaWithAnd(_AliasTabla, codLocalDesdeParam, codLocalHastaParam);
                // The store condition is merged alone.
                q2 = oUSql.ConcatStrWithAnd(q2, qOut);

                // Numero de documento
                UtilQuery.ParamValue numDocDesdeParam = null;
                UtilQuery.ParamValue numDocHastaParam = null;
                if (numDocDesde.HasValue)
                {
                    // The lower document number counts only when it is above 0. A value of 0 or
                    // below leaves it open.
                    if (numDocDesde.Value > 0)
                    {
                        numDocDesdeParam = new UtilQuery.ParamValue { Name = "numero", StrValue = numDocDesde.ToString(), Tipo = typeof(int), Value = numDocDesde };
                    }
                }
                // An upper number made only of nines, for example 99999999, is open. Any other
                // value, including 0, becomes a literal bound with no ODBC parameter.
                if (numDocHasta.HasValue && numDocHasta.ToString().Trim().Replace("9", "").Length != 0)
                {
                    numDocHastaParam = new UtilQuery.ParamValue { Name = "numero", StrValue = numDocHasta.ToString(), Tipo = typeof(int), Value = numDocHasta };
                }
                qOut = oUSql.ConcatDesdeHastaWithAnd(_AliasTabla, numDocDesdeParam, numDocHastaParam);
                // The header document number condition is merged alone.
                q2 = oUSql.ConcatStrWithAnd(q2, qOut);

                // Auxiliary data ranges are added here, first with false for rangosDatoAux and
                // then with true for rangosFDatoAux. The command is passed by ref, so any
                // parameters they add come after the ones above, in step with where their text
                // lands in q2.
                q2 = GetWhereFiltroDatoAux(rangosDatoAux, false, ref commandFacturas, q2, oUSql, pConnectionClass);
                q2 = GetWhereFiltroDatoAux(rangosFDatoAux, true, ref commandFacturas, q2, oUSql, pConnectionClass);

                // Filtro de anuladas
                UtilQuery.ParamValue anuladaParam = null;
                // A null, empty or blank state string adds no cancelled filter at all.
                if (estRangos != null && !string.IsNullOrEmpty(estRangos) && !string.IsNullOrWhiteSpace(estRangos))
                {
                    // Only the fourth character is checked, so the value needs at least four
                    // characters. "N" and "S" each become the filter value.
                    if (estRangos[3].ToString().Equals("N"))
                    {
                        anuladaParam = new UtilQuery.ParamValue { Name = "anulada", StrValue = estRangos[3].ToString(), Tipo = typeof(string), Value = estRangos[3] };
                    }
                    else if (estRangos[3].ToString().Equals("S"))
                    {
                        anuladaParam = new UtilQuery.ParamValue { Name = "anulada", StrValue = estRangos[3].ToString(), Tipo = typeof(string), Value = estRangos[3] };
                    }
                    // The call is made for any non-blank state string. When the fourth character
                    // is neither "N" nor "S", it is made with a null parameter.
                    q2 = oUSql.ConcatStrWithAnd(q2, oUSql.ConcatParameterWithAnd(_AliasTabla, anuladaParam, null, false));
                }

                // Estado de cumplimiento vta/cpra
                if (filtroEst.HasValue)
                {
                    // The filter code picks which fulfilment flags must be true: 1 not fulfilled,
                    // 2 partly fulfilled, 3 either of those, 4 fulfilled, 5 not or fully
                    // fulfilled, 6 partly or fully fulfilled.
                    switch (filtroEst.Value)
                    {
                        case 1:
                            // The helper is given the command and the database type along with the
                            // field to set to true on facturas_cabezal.
                            qOut = Utils.Util.ParseStrToStrFiltro("true", "facturas_cabezal", "nocumplido", typeof(string), commandFacturas, pConnectionClass.TipoBaseDatos);
                            q2 = oUSql.ConcatStrWithAnd(q2, qOut);
                            break;
                        case 2:
                            qOut = Utils.Util.ParseStrToStrFiltro("true", "facturas_cabezal", "parcialmentecumplido", typeof(string), commandFacturas, pConnectionClass.TipoBaseDatos);
                            q2 = oUSql.ConcatStrWithAnd(q2, qOut);
                            break;
                        case 3:
                            qOut = Utils.Util.ParseStrToStrFiltro("true", "facturas_cabezal", "nocumplido", typeof(string), commandFacturas, pConnectionClass.TipoBaseDatos);
                            qOut2 = Utils.Util.ParseStrToStrFiltro("true", "facturas_cabezal", "parcialmentecumplido", typeof(string), commandFacturas, pConnectionClass.TipoBaseDatos);
                            // The parentheses keep the OR from mixing with the surrounding ANDs.
                            // For example, A AND (B OR C) rather than A AND B OR C.
                            qOut2 = " ( " + oUSql.ConcatStrWithOR(qOut, qOut2) + " ) ";
                            q2 = oUSql.ConcatStrWithAnd(q2, qOut2);
                            break;
                        case 4:
                            qOut = Utils.Util.ParseStrToStrFiltro("true", "facturas_cabezal", "cumplido", typeof(string), commandFacturas, pConnectionClass.TipoBaseDatos);
                            q2 = oUSql.ConcatStrWithAnd(q2, qOut);
                            break;
                        case 5:
                            qOut = Utils.Util.ParseStrToStrFiltro("true", "facturas_cabezal", "nocumplido", typeof(string), commandFacturas, pConnectionClass.TipoBaseDatos);
                            qOut2 = Utils.Util.ParseStrToStrFiltro("true", "facturas_cabezal", "cumplido", typeof(string), commandFacturas, pConnectionClass.TipoBaseDatos);
                            qOut2 = " ( " + oUSql.ConcatStrWithOR(qOut, qOut2) + " ) ";
                            q2 = oUSql.ConcatStrWithAnd(q2, qOut2);
                            break;
                        case 6:
                            qOut = Utils.Util.ParseStrToStrFiltro("true", "facturas_cabezal", "parcialmentecumplido", typeof(string), commandFacturas, pConnectionClass.TipoBaseDatos);
                            qOut2 = Utils.Util.ParseStrToStrFiltro("true", "facturas_cabezal", "cumplido", typeof(string), commandFacturas, pConnectionClass.TipoBaseDatos);
                            qOut2 = " ( " + oUSql.ConcatStrWithOR(qOut, qOut2) + " ) ";
                            q2 = oUSql.ConcatStrWithAnd(q2, qOut2);
                            break;
                    }
                }

                // Moneda
                if (monDesde.TrimEnd().Replace("a", "").Length == 0)
                {
                    // Currency range, using the "a"/"z" marker rule.
                    monDesde = "";
                }
                if (monHasta.TrimEnd().Replace("z", "").Length == 0)
                {
                    monHasta = "";
                }
                var monDesdeParam = new UtilQuery.ParamValue { Name = "moneda", StrValue = monDesde, Tipo = typeof(string), Value = monDesde };
                var monHastaParam = new UtilQuery.ParamValue { Name = "moneda", StrValue = monHasta, Tipo = typeof(string), Value = monHasta };
                qOut2 = oUSql.ConcatDesdeHastaWithAnd(_AliasTabla, monDesdeParam, monHastaParam);
                // The currency condition is merged alone.
                q2 = oUSql.ConcatStrWithAnd(q2, qOut2);

                // Vencimiento de partida
                UtilQuery.ParamValue vtoPartDesdeParam = null;
                // The line join is needed when a lower batch due date exists, or an upper one that
                // is not year 9999. && binds tighter than ||, so the year test applies only to the
                // upper bound.
                if (!query.Contains("facLinA"))
                {
                    if (vtoPartDesde.HasValue || vtoPartHasta.HasValue && vtoPartHasta.Value.Year != 9999)
                    {
                        // Joins facturas_linea on date, type and number. This is a LEFT JOIN, so a
                        // header can appear once for each matching line.
                        query += " LEFT JOIN facturas_linea facLinA ON facLinA.fecha = facturas_cabezal.fecha AND facLinA.tipodoc = facturas_cabezal.tipodoc AND facLinA.numero = facturas_cabezal.numero";
                    }
                }
                if (vtoPartDesde.HasValue)
                {
                    // The batch due-date parameters come after all earlier parameters, matching
                    // where this condition enters q2.
                    var vtoPartDesdeOdbc = new OdbcParameter("@vtoPartDesde", OdbcType.DateTime);
                    vtoPartDesdeOdbc.Value = vtoPartDesde;
                    commandFacturas.Parameters.Add(vtoPartDesdeOdbc);
                    vtoPartDesdeParam = new UtilQuery.ParamValue { Name = "vtopartida", StrValue = "?", Tipo = typeof(int), Value = vtoPartDesde };
                }
                UtilQuery.ParamValue vtoPartHastaParam = null;
                if (vtoPartHasta.HasValue)
                {
                    // A year of 9999 leaves the batch due date open at the top.
                    if (vtoPartHasta.Value.Year != 9999)
                    {
                        var vtoPartHastaOdbc = new OdbcParameter("@vtoPartHasta", OdbcType.DateTime);
                        vtoPartHastaOdbc.Value = vtoPartHasta;
                        commandFacturas.Parameters.Add(vtoPartHastaOdbc);
                        vtoPartHastaParam = new UtilQuery.ParamValue { Name = "vtopartida", StrValue = "?", Tipo = typeof(int), Value = vtoPartHasta };
                    }
                }
                // The batch due-date condition uses the facLinA alias and waits in qOut so it can
                // be paired with the batch code range.
                qOut = oUSql.ConcatDesdeHastaWithAnd("facLinA", vtoPartDesdeParam, vtoPartHastaParam);

                // Partida
                if (partidaDesde.TrimEnd().Replace("a", "").Length == 0)
                {
                    // Batch code range, using the "a"/"z" marker rule.
                    partidaDesde = "";
                }
                if (partidaHasta.TrimEnd().Replace("z", "").Length == 0)
                {
                    partidaHasta = "";
                }
                // If the due-date step did not add the join, a real batch bound adds the same
                // facLinA join here.
                if (!query.Contains("facLinA"))
                {
                    if (partidaDesde != "" || partidaHasta != "")
                    {
                        query += " LEFT JOIN facturas_linea facLinA ON facLinA.fecha = facturas_cabezal.fecha AND facLinA.tipodoc = facturas_cabezal.tipodoc AND facLinA.numero = facturas_cabezal.numero";
                    }
                }
                var partidaDesdeParam = new UtilQuery.ParamValue { Name = "partida", StrValue = partidaDesde, Tipo = typeof(string), Value = partidaDesde };
                var partidaHastaParam = new UtilQuery.ParamValue { Name = "partida", StrValue = partidaHasta, Tipo = typeof(string), Value = partidaHasta };
                qOut2 = oUSql.ConcatDesdeHastaWithAnd("facLinA", partidaDesdeParam, partidaHastaParam);
                // Merges the batch due date (with its placeholders) and the batch code range.
                q2 = oUSql.ConcatStrWithAnd(q2, oUSql.ConcatStrWithAnd(qOut, qOut2));

                // Precio
                UtilQuery.ParamValue precioDesdeParam = null;
                // Price uses the all-nines rule, so 0 is a real bound. The line join is added only
                // when a price bound applies.
                if (precioDesde.HasValue && precioDesde.ToString().Replace("9", "").Replace(".", "").Replace(",", "").Replace("-", "").Length != 0)
                {
                    if (!query.Contains("facLinA"))
                    {
                        query += " LEFT JOIN facturas_linea facLinA ON facLinA.fecha = facturas_cabezal.fecha AND facLinA.tipodoc = facturas_cabezal.tipodoc AND facLinA.numero = facturas_cabezal.numero";
                    }
                    // The price is sent as a Double parameter, placed right after any
                    // batch-related parameters.
                    var precioDesdeOdbc = new OdbcParameter("@precioDesde", OdbcType.Double);
                    precioDesdeOdbc.Value = precioDesde;
                    commandFacturas.Parameters.Add(precioDesdeOdbc);
                    precioDesdeParam = new UtilQuery.ParamValue { Name = "precio", StrValue = "?", Tipo = typeof(int), Value = precioDesde };
                }
                UtilQuery.ParamValue precioHastaParam = null;
                // Upper price bound, using the same all-nines rule and the same join.
                if (precioHasta.HasValue && precioHasta.ToString().Replace("9", "").Replace(".", "").Replace(",", "").Replace("-", "").Length != 0)
                {
                    if (!query.Contains("facLinA"))
                    {
                        query += " LEFT JOIN facturas_linea facLinA ON facLinA.fecha = facturas_cabezal.fecha AND facLinA.tipodoc = facturas_cabezal.tipodoc AND facLinA.numero = facturas_cabezal.numero";
                    }
                    var precioHastaOdbc = new OdbcParameter("@precioHasta", OdbcType.Double);
                    precioHastaOdbc.Value = precioHasta;
                    commandFacturas.Parameters.Add(precioHastaOdbc);
                    precioHastaParam = new UtilQuery.ParamValue { Name = "precio", StrValue = "?", Tipo = typeof(int), Value = precioHasta };
                }
                qOut = oUSql.ConcatDesdeHastaWithAnd("facLinA", precioDesdeParam, precioHastaParam);
                // The price condition is merged alone.
                q2 = oUSql.ConcatStrWithAnd(q2, qOut);

                // Numero de enlace
                UtilQuery.ParamValue enlaDesdeParam = null;
                // Besides nines and separators, this also strips "0", so a link number of 0 is
                // open as well. For example, 105 becomes "15" and is a bound, while 900 becomes ""
                // and is open.
                if (enlaDesde.HasValue && enlaDesde.ToString().Replace("0", "").Replace("9", "").Replace(".", "").Replace(",", "").Replace("-", "").Length != 0)
                {
                    if (!query.Contains("facturas_enlaces"))
                    {
                        // Joins facturas_enlaces on date, type and number. It is added once,
                        // whichever link filter needs it first.
                        query += " LEFT JOIN facturas_enlaces ON facturas_enlaces.fecha = facturas_cabezal.fecha AND facturas_enlaces.tipodoc = facturas_cabezal.tipodoc AND facturas_enlaces.numero = facturas_cabezal.numero";
                    }
                    var enlaDesdeOdbc = new OdbcParameter("@enlaDesde", OdbcType.Double);
                    enlaDesdeOdbc.Value = enlaDesde;
                    commandFacturas.Parameters.Add(enlaDesdeOdbc);
                    enlaDesdeParam = new UtilQuery.ParamValue { Name = "numeroenlace", StrValue = "?", Tipo = typeof(int), Value = enlaDesde };
                }
                UtilQuery.ParamValue enlaHastaParam = null;
                // Upper link number, using the same rule where zeros and nines both mean open.
                if (enlaHasta.HasValue && enlaHasta.ToString().Replace("0", "").Replace("9", "").Replace(".", "").Replace(",", "").Replace("-", "").Length != 0)
                {
                    if (!query.Contains("facturas_enlaces"))
                    {
                        query += " LEFT JOIN facturas_enlaces ON facturas_enlaces.fecha = facturas_cabezal.fecha AND facturas_enlaces.tipodoc = facturas_cabezal.tipodoc AND facturas_enlaces.numero = facturas_cabezal.numero";
                    }
                    var enlaHastaOdbc = new OdbcParameter("@enlaHasta", OdbcType.Double);
                    enlaHastaOdbc.Value = enlaHasta;
                    commandFacturas.Parameters.Add(enlaHastaOdbc);
                    enlaHastaParam = new UtilQuery.ParamValue { Name = "numeroenlace", StrValue = "?", Tipo = typeof(int), Value = enlaHasta };
                }
                // The link number condition waits in qOut and is paired with the link document
                // type range.
                qOut = oUSql.ConcatDesdeHastaWithAnd("facturas_enlaces", enlaDesdeParam, enlaHastaParam);

                // Tipo de documento de enlace
                if (tipoEnlaceDesde.TrimEnd().Replace("a", "").Length == 0)
                {
                    // Link document type range, using the "a"/"z" marker rule.
                    tipoEnlaceDesde = "";
                }
                if (tipoEnlaceHasta.TrimEnd().Replace("z", "").Length == 0)
                {
                    tipoEnlaceHasta = "";
                }
                // The join is added only when a bound is set: the "a" marker, the "z" marker or
                // empty leave the range open.
                if (!query.Contains("facturas_enlaces"))
                {
                    if (tipoEnlaceDesde != "" || tipoEnlaceHasta != "")
                    {
                        query += " LEFT JOIN facturas_enlaces ON facturas_enlaces.fecha = facturas_cabezal.fecha AND facturas_enlaces.tipodoc = facturas_cabezal.tipodoc AND facturas_enlaces.numero = facturas_cabezal.numero";
                    }
                }
                var tipoEnlaceDesdeParam = new UtilQuery.ParamValue { Name = "tipodocenlace", StrValue = tipoEnlaceDesde, Tipo = typeof(string), Value = tipoEnlaceDesde };
                var tipoEnlaceHastaParam = new UtilQuery.ParamValue { Name = "tipodocenlace", StrValue = tipoEnlaceHasta, Tipo = typeof(string), Value = tipoEnlaceHasta };
                qOut2 = oUSql.ConcatDesdeHastaWithAnd("facturas_enlaces", tipoEnlaceDesdeParam, tipoEnlaceHastaParam);
                // Merges the link number (with its placeholders) and the link type range.
                q2 = oUSql.ConcatStrWithAnd(q2, oUSql.ConcatStrWithAnd(qOut, qOut2));

                // Fecha de enlace
                UtilQuery.ParamValue fechaEnlaceDesdeParam = null;
                // Link date bounds. Each one that applies also makes sure facturas_enlaces is
                // joined.
                if (fechaEnlaceDesde.HasValue)
                {
                    if (!query.Contains("facturas_enlaces"))
                    {
                        query += " LEFT JOIN facturas_enlaces ON facturas_enlaces.fecha = facturas_cabezal.fecha AND facturas_enlaces.tipodoc = facturas_cabezal.tipodoc AND facturas_enlaces.numero = facturas_cabezal.numero";
                    }
                    var fechaEnlaceDesdeOdbc = new OdbcParameter("@fEnlaDesde", OdbcType.DateTime);
                    fechaEnlaceDesdeOdbc.Value = fechaEnlaceDesde;
                    commandFacturas.Parameters.Add(fechaEnlaceDesdeOdbc);
                    fechaEnlaceDesdeParam = new UtilQuery.ParamValue { Name = "fechaenlace", StrValue = "?", Tipo = typeof(int), Value = fechaEnlaceDesde };
                }
                UtilQuery.ParamValue fechaEnlaceHastaParam = null;
                if (fechaEnlaceHasta.HasValue)
                {
                    // A year of 9999 leaves the link date open at the top and does not add the
                    // join.
                    if (fechaEnlaceHasta.Value.Year != 9999)
                    {
                        if (!query.Contains("facturas_enlaces"))
                        {
                            query += " LEFT JOIN facturas_enlaces ON facturas_enlaces.fecha = facturas_cabezal.fecha AND facturas_enlaces.tipodoc = facturas_cabezal.tipodoc AND facturas_enlaces.numero = facturas_cabezal.numero";
                        }
                        var fechaEnlaceHastaOdbc = new OdbcParameter("@fEnlaHasta", OdbcType.DateTime);
                        fechaEnlaceHastaOdbc.Value = fechaEnlaceHasta;
                        commandFacturas.Parameters.Add(fechaEnlaceHastaOdbc);
                        fechaEnlaceHastaParam = new UtilQuery.ParamValue { Name = "fechaenlace", StrValue = "?", Tipo = typeof(int), Value = fechaEnlaceHasta };
                    }
                }
                qOut = oUSql.ConcatDesdeHastaWithAnd("facturas_enlaces", fechaEnlaceDesdeParam, fechaEnlaceHastaParam);
                // The link date condition is merged alone.
                q2 = oUSql.ConcatStrWithAnd(q2, qOut);

                // Cantidad
                UtilQuery.ParamValue cantDesdeParam = null;
                // Quantity uses the all-nines rule, so 0 is a real bound. It needs facLinA.
                if (cantDesde.HasValue && cantDesde.ToString().Replace("9", "").Replace(".", "").Replace(",", "").Replace("-", "").Length != 0)
                {
                    if (!query.Contains("facLinA"))
                    {
                        query += " LEFT JOIN facturas_linea facLinA ON facLinA.fecha = facturas_cabezal.fecha AND facLinA.tipodoc = facturas_cabezal.tipodoc AND facLinA.numero = facturas_cabezal.numero";
                    }
                    var cantDesdeOdbc = new OdbcParameter("@cantidadDesde", OdbcType.Double);
                    cantDesdeOdbc.Value = cantDesde;
                    commandFacturas.Parameters.Add(cantDesdeOdbc);
                    cantDesdeParam = new UtilQuery.ParamValue { Name = "cantidad", StrValue = "?", Tipo = typeof(int), Value = cantDesde };
                }
                UtilQuery.ParamValue cantHastaParam = null;
                // Upper quantity bound, using the same rule.
                if (cantHasta.HasValue && cantHasta.ToString().Replace("9", "").Replace(".", "").Replace(",", "").Replace("-", "").Length != 0)
                {
                    if (!query.Contains("facLinA"))
                    {
                        query += " LEFT JOIN facturas_linea facLinA ON facLinA.fecha = facturas_cabezal.fecha AND facLinA.tipodoc = facturas_cabezal.tipodoc AND facLinA.numero = facturas_cabezal.numero";
                    }
                    var cantHastaOdbc = new OdbcParameter("@cantidadHasta", OdbcType.Double);
                    cantHastaOdbc.Value = cantHasta;
                    commandFacturas.Parameters.Add(cantHastaOdbc);
                    cantHastaParam = new UtilQuery.ParamValue { Name = "cantidad", StrValue = "?", Tipo = typeof(int), Value = cantHasta };
                }
                // The quantity condition waits in qOut and is paired with the initial quantity.
                qOut = oUSql.ConcatDesdeHastaWithAnd("facLinA", cantDesdeParam, cantHastaParam);

                // Cantidad inicial
                UtilQuery.ParamValue cantIniDesdeParam = null;
                // Initial quantity uses the all-nines rule and needs facLinA.
                if (cantIniDesde.HasValue && cantIniDesde.ToString().Replace("9", "").Replace(".", "").Replace(",", "").Replace("-", "").Length != 0)
                {
                    if (!query.Contains("facLinA"))
                    {
                        query += " LEFT JOIN facturas_linea facLinA ON facLinA.fecha = facturas_cabezal.fecha AND facLinA.tipodoc = facturas_cabezal.tipodoc AND facLinA.numero = facturas_cabezal.numero";
                    }
                    var cantIniDesdeOdbc = new OdbcParameter("@cantidadIniDesde", OdbcType.Double);
                    cantIniDesdeOdbc.Value = cantIniDesde;
                    commandFacturas.Parameters.Add(cantIniDesdeOdbc);
                    cantIniDesdeParam = new UtilQuery.ParamValue { Name = "cantidadini", StrValue = "?", Tipo = typeof(int), Value = cantIniDesde };
                }
                UtilQuery.ParamValue cantIniHastaParam = null;
                // Upper initial quantity bound, using the same rule.
                if (cantIniHasta.HasValue && cantIniHasta.ToString().Replace("9", "").Replace(".", "").Replace(",", "").Replace("-", "").Length != 0)
                {
                    if (!query.Contains("facLinA"))
                    {
                        query += " LEFT JOIN facturas_linea facLinA ON facLinA.fecha = facturas_cabezal.fecha AND facLinA.tipodoc = facturas_cabezal.tipodoc AND facLinA.numero = facturas_cabezal.numero";
                    }
                    var cantIniHastaOdbc = new OdbcParameter("@cantidadIniHasta", OdbcType.Double);
                    cantIniHastaOdbc.Value = cantIniHasta;
                    commandFacturas.Parameters.Add(cantIniHastaOdbc);
                    cantIniHastaParam = new UtilQuery.ParamValue { Name = "cantidadini", StrValue = "?", Tipo = typeof(int), Value = cantIniHasta };
                }
                qOut2 = oUSql.ConcatDesdeHastaWithAnd("facLinA", cantIniDesdeParam, cantIniHastaParam);
                // Merges quantity and initial quantity in the order their parameters were added.
                q2 = oUSql.ConcatStrWithAnd(q2, oUSql.ConcatStrWithAnd(qOut, qOut2));

                // Comision de linea
                UtilQuery.ParamValue comilinDesdeParam = null;
                // The lower commission bound uses the all-nines rule, so 0 is a real bound here.
                if (comilinDesde.HasValue && comilinDesde.ToString().Replace("9", "").Replace(".", "").Replace(",", "").Replace("-", "").Length != 0)
                {
                    if (!query.Contains("facLinA"))
                    {
                        query += " LEFT JOIN facturas_linea facLinA ON facLinA.fecha = facturas_cabezal.fecha AND facLinA.tipodoc = facturas_cabezal.tipodoc AND facLinA.numero = facturas_cabezal.numero";
                    }
                    var comilinDesdeOdbc = new OdbcParameter("@comiLinDesde", OdbcType.Double);
                    comilinDesdeOdbc.Value = comilinDesde;
                    commandFacturas.Parameters.Add(comilinDesdeOdbc);
                    comilinDesdeParam = new UtilQuery.ParamValue { Name = "comilin", StrValue = "?", Tipo = typeof(int), Value = comilinDesde };
                }
                UtilQuery.ParamValue comilinHastaParam = null;
                // The upper commission bound also strips zeros, so 0 as the upper end is open. The
                // same value as a lower bound would still apply.
                if (comilinHasta.HasValue && comilinHasta.ToString().Replace("9", "").Replace(".", "").Replace(",", "").Replace("-", "").Replace("0", "").Length != 0)
                {
                    if (!query.Contains("facLinA"))
                    {
                        query += " LEFT JOIN facturas_linea facLinA ON facLinA.fecha = facturas_cabezal.fecha AND facLinA.tipodoc = facturas_cabezal.tipodoc AND facLinA.numero = facturas_cabezal.numero";
                    }
                    var comilinHastaOdbc = new OdbcParameter("@comiLinHasta", OdbcType.Double);
                    comilinHastaOdbc.Value = comilinHasta;
                    commandFacturas.Parameters.Add(comilinHastaOdbc);
                    comilinHastaParam = new UtilQuery.ParamValue { Name = "comilin", StrValue = "?", Tipo = typeof(int), Value = comilinHasta };
                }
                // The commission condition waits in qOut and is paired with the delivery date.
                qOut = oUSql.ConcatDesdeHastaWithAnd("facLinA", comilinDesdeParam, comilinHastaParam);

                // Fecha de entrega
                UtilQuery.ParamValue fechaEntregaDesdeParam = null;
                // A lower delivery date ensures the facLinA join and adds its parameter.
                if (fechaEntregaDesde.HasValue)
                {
                    if (!query.Contains("facLinA"))
                    {
                        query += " LEFT JOIN facturas_linea facLinA ON facLinA.fecha = facturas_cabezal.fecha AND facLinA.tipodoc = facturas_cabezal.tipodoc AND facLinA.numero = facturas_cabezal.numero";
                    }
                    var fechaEntregaDesdeOdbc = new OdbcParameter("@fechaEntregaDesde", OdbcType.DateTime);
                    fechaEntregaDesdeOdbc.Value = fechaEntregaDesde;
                    commandFacturas.Parameters.Add(fechaEntregaDesdeOdbc);
                    fechaEntregaDesdeParam = new UtilQuery.ParamValue { Name = "fechaentrega", StrValue = "?", Tipo = typeof(int), Value = fechaEntregaDesde };
                }
                UtilQuery.ParamValue fechaEntregaHastaParam = null;
                if (fechaEntregaHasta.HasValue)
                {
                    // A year of 9999 leaves the delivery date open at the top and does not add the
                    // join.
                    if (fechaEntregaHasta.Value.Year != 9999)
                    {
                        if (!query.Contains("facLinA"))
                        {
                            query += " LEFT JOIN facturas_linea facLinA ON facLinA.fecha = facturas_cabezal.fecha AND facLinA.tipodoc = facturas_cabezal.tipodoc AND facLinA.numero = facturas_cabezal.numero";
                        }
                        var fechaEntregaHastaOdbc = new OdbcParameter("@fechaEntregaHasta", OdbcType.DateTime);
                        fechaEntregaHastaOdbc.Value = fechaEntregaHasta;
                        commandFacturas.Parameters.Add(fechaEntregaHastaOdbc);
                        fechaEntregaHastaParam = new UtilQuery.ParamValue { Name = "fechaentrega", StrValue = "?", Tipo = typeof(int), Value = fechaEntregaHasta };
                    }
                }
                qOut2 = oUSql.ConcatDesdeHastaWithAnd("facLinA", fechaEntregaDesdeParam, fechaEntregaHastaParam);
                // Merges commission and delivery date in parameter order.
                q2 = oUSql.ConcatStrWithAnd(q2, oUSql.ConcatStrWithAnd(qOut, qOut2));

                // Rubro
                if (rubroDesde.TrimEnd().Replace("a", "").Length == 0)
                {
                    // Category range, using the "a"/"z" marker rule. It needs facLinA only when a
                    // bound remains.
                    rubroDesde = "";
                }
                if (rubroHasta.TrimEnd().Replace("z", "").Length == 0)
                {
                    rubroHasta = "";
                }
                if (!query.Contains("facLinA"))
                {
                    if (rubroDesde != "" || rubroHasta != "")
                    {
                        query += " LEFT JOIN facturas_linea facLinA ON facLinA.fecha = facturas_cabezal.fecha AND facLinA.tipodoc = facturas_cabezal.tipodoc AND facLinA.numero = facturas_cabezal.numero";
                    }
                }
                var rubroDesdeParam = new UtilQuery.ParamValue { Name = "rubro", StrValue = rubroDesde, Tipo = typeof(string), Value = rubroDesde };
                var rubroHastaParam = new UtilQuery.ParamValue { Name = "rubro", StrValue = rubroHasta, Tipo = typeof(string), Value = rubroHasta };
                // The category condition waits in qOut and is paired with the line document
                // number.
                qOut = oUSql.ConcatDesdeHastaWithAnd("facLinA", rubroDesdeParam, rubroHastaParam);

                // Numero de documento en linea
                UtilQuery.ParamValue nroDocDesdeParam = null;
                // The line document number treats zeros and nines alike as open. For example, 0
                // and 999 are open and 120 is a bound.
                if (nroDocDesde.HasValue && nroDocDesde.ToString().Replace("0", "").Replace("9", "").Replace(".", "").Replace(",", "").Replace("-", "").Length != 0)
                {
                    if (!query.Contains("facLinA"))
                    {
                        query += " LEFT JOIN facturas_linea facLinA ON facLinA.fecha = facturas_cabezal.fecha AND facLinA.tipodoc = facturas_cabezal.tipodoc AND facLinA.numero = facturas_cabezal.numero";
                    }
                    // The line document number is sent as a Double parameter, placed after those
                    // of the delivery date.
                    var nroDocDesdeOdbc = new OdbcParameter("@nroDocEnDesde", OdbcType.Double);
                    nroDocDesdeOdbc.Value = nroDocDesde;
                    commandFacturas.Parameters.Add(nroDocDesdeOdbc);
                    nroDocDesdeParam = new UtilQuery.ParamValue { Name = "numerorbro", StrValue = "?", Tipo = typeof(int), Value = nroDocDesde };
                }
                UtilQuery.ParamValue nroDocHastaParam = null;
                // Upper line document number, using the same zero-and-nine rule.
                if (nroDocHasta.HasValue && nroDocHasta.ToString().Replace("0", "").Replace("9", "").Replace(".", "").Replace(",", "").Replace("-", "").Length != 0)
                {
                    if (!query.Contains("facLinA"))
                    {
                        query += " LEFT JOIN facturas_linea facLinA ON facLinA.fecha = facturas_cabezal.fecha AND facLinA.tipodoc = facturas_cabezal.tipodoc AND facLinA.numero = facturas_cabezal.numero";
                    }
                    var nroDocHastaOdbc = new OdbcParameter("@nroDocEnHasta", OdbcType.Double);
                    nroDocHastaOdbc.Value = nroDocHasta;
                    commandFacturas.Parameters.Add(nroDocHastaOdbc);
                    nroDocHastaParam = new UtilQuery.ParamValue { Name = "numerorbro", StrValue = "?", Tipo = typeof(int), Value = nroDocHasta };
                }
                qOut2 = oUSql.ConcatDesdeHastaWithAnd("facLinA", nroDocDesdeParam, nroDocHastaParam);
                // Merges category and line document number in parameter order.
                q2 = oUSql.ConcatStrWithAnd(q2, oUSql.ConcatStrWithAnd(qOut, qOut2));

                // The extension ranges get both the command and the query by ref, so they can add
                // parameters and joins. Their text follows everything already in q2.
                q2 = GetWhereFiltroRangoExtension(rangosExtension, false, ref commandFacturas, q2, ref query, oUSql, pConnectionClass);
                // The operator ranges get the command by ref. Their placeholders come after those
                // of the extension ranges.
                q2 = GetWhereRangoOperador(rangosOperador, false, ref commandFacturas, q2, oUSql, pConnectionClass);

                // Servicios
                if (serviDesde.TrimEnd().Replace("a", "").Length == 0)
                {
                    // Service range, using the "a"/"z" marker rule.
                    serviDesde = "";
                }
                if (serviHasta.TrimEnd().Replace("z", "").Length == 0)
                {
                    serviHasta = "";
                }
                // facLinS is a separate alias, so service lines can be filtered next to facLinA
                // article lines.
                if (!query.Contains("facLinS"))
                {
                    if (serviDesde != "" || serviHasta != "")
                    {
                        // This join keeps only lines whose codlinea is 'S'.
                        query += " LEFT JOIN facturas_linea facLinS ON facLinS.Fecha = facturas_cabezal.Fecha AND facLinS.tipodoc = facturas_cabezal.tipodoc AND facLinS.Numero = facturas_cabezal.numero AND facLinS.codlinea = 'S'";
                    }
                }
                var serviDesdeParam = new UtilQuery.ParamValue { Name = "servicio", StrValue = serviDesde, Tipo = typeof(string), Value = serviDesde };
                var serviHastaParam = new UtilQuery.ParamValue { Name = "servicio", StrValue = serviHasta, Tipo = typeof(string), Value = serviHasta };
                // The service condition waits in qOut and is paired with the unit range.
                qOut = oUSql.ConcatDesdeHastaWithAnd("facLinS", serviDesdeParam, serviHastaParam);

                // Unidad
                if (uniDesde.TrimEnd().Replace("a", "").Length == 0)
                {
                    // Unit range, using the "a"/"z" marker rule.
                    uniDesde = "";
                }
                if (uniHasta.TrimEnd().Replace("z", "").Length == 0)
                {
                    uniHasta = "";
                }
                if (!query.Contains("facLinA"))
                {
                    if (uniDesde != "" || uniHasta != "")
                    {
                        // This join also limits facLinA to codlinea 'A', but only when it is the
                        // first facLinA join. If an earlier step already joined facLinA, no
                        // line-type limit is added.
                        query += " LEFT JOIN facturas_linea facLinA ON facLinA.fecha = facturas_cabezal.fecha AND facLinA.tipodoc = facturas_cabezal.tipodoc AND facLinA.numero = facturas_cabezal.numero AND facLinA.codlinea = 'A'";
                    }
                }
                var uniDesdeParam = new UtilQuery.ParamValue { Name = "unidad", StrValue = uniDesde, Tipo = typeof(string), Value = uniDesde };
                var uniHastaParam = new UtilQuery.ParamValue { Name = "unidad", StrValue = uniHasta, Tipo = typeof(string), Value = uniHasta };
                qOut2 = oUSql.ConcatDesdeHastaWithAnd("facLinA", uniDesdeParam, uniHastaParam);
                // Merges service and unit ranges. Neither of them adds parameters.
                q2 = oUSql.ConcatStrWithAnd(q2, oUSql.ConcatStrWithAnd(qOut, qOut2));

                // Articulo
                if (artiDesde.TrimEnd().Replace("a", "").Length == 0)
                {
                    // Article range, using the "a"/"z" marker rule. A remaining bound ensures the
                    // facLinA join.
                    artiDesde = "";
                }
                if (artiHasta.TrimEnd().Replace("z", "").Length == 0)
                {
                    artiHasta = "";
                }
                if (!query.Contains("facLinA"))
                {
                    if (artiDesde != "" || artiHasta != "")
                    {
                        query += " LEFT JOIN facturas_linea facLinA ON facLinA.fecha = facturas_cabezal.fecha AND facLinA.tipodoc = facturas_cabezal.tipodoc AND facLinA.numero = facturas_cabezal.numero";
                    }
                }
                var artiDesdeParam = new UtilQuery.ParamValue { Name = "articulo", StrValue = artiDesde, Tipo = typeof(string), Value = artiDesde };
                var artiHastaParam = new UtilQuery.ParamValue { Name = "articulo", StrValue = artiHasta, Tipo = typeof(string), Value = artiHasta };
                // The article condition waits in qOut and is merged with the family range.
                qOut = oUSql.ConcatDesdeHastaWithAnd("facLinA", artiDesdeParam, artiHastaParam);

                // Familias
                if (fliaDesde.TrimEnd().Replace("a", "").Length == 0)
                {
                    // Family range, using the "a"/"z" marker rule.
                    fliaDesde = "";
                }
                if (fliaHasta.TrimEnd().Replace("z", "").Length == 0)
                {
                    fliaHasta = "";
                }
                if (!query.Contains("facLinA"))
                {
                    if (fliaDesde != "" || fliaHasta != "")
                    {
                        query += " LEFT JOIN facturas_linea facLinA ON facLinA.fecha = facturas_cabezal.fecha AND facLinA.tipodoc = facturas_cabezal.tipodoc AND facLinA.numero = facturas_cabezal.numero";
                    }
                }
                var fliaDesdeParam = new UtilQuery.ParamValue { Name = "familia", StrValue = fliaDesde, Tipo = typeof(string), Value = fliaDesde };
                var fliaHastaParam = new UtilQuery.ParamValue { Name = "familia", StrValue = fliaHasta, Tipo = typeof(string), Value = fliaHasta };
                qOut2 = oUSql.ConcatDesdeHastaWithAnd("facLinA", fliaDesdeParam, fliaHastaParam);
                // Merges the article and family ranges together.
                q2 = oUSql.ConcatStrWithAnd(q2, oUSql.ConcatStrWithAnd(qOut, qOut2));

                // Descuento de linea
                UtilQuery.ParamValue dtoLinDesdeParam = null;
                UtilQuery.ParamValue dtoLinHastaParam = null;
                // qOut is cleared so that, when no discount bound applies, the merge at the end
                // adds nothing.
                qOut = "";
                // The lower line discount strips zeros, so 0 is open. The upper one does not, so 0
                // there is a real bound. For example, 0 to 99.99 filters nothing, and 0 to 0 keeps
                // only an upper bound of 0.
                if (dtoLinDesde.HasValue && dtoLinDesde.ToString().Replace("0", "").Replace("9", "").Replace(".", "").Replace(",", "").Replace("-", "").Length != 0
                    || dtoLinHasta.HasValue && dtoLinHasta.ToString().Replace("9", "").Replace(".", "").Replace(",", "").Replace("-", "").Length != 0)
                {
                    if (dtoLinDesde.HasValue && dtoLinDesde.ToString().Replace("0", "").Replace("9", "").Replace(".", "").Replace(",", "").Replace("-", "").Length != 0)
                    {
                        // Discounts go into the text as literal values, and no ODBC parameter is
                        // added.
                        dtoLinDesdeParam = new UtilQuery.ParamValue { Name = "dtolinea", StrValue = dtoLinDesde.ToString(), Tipo = typeof(int), Value = dtoLinDesde };
                    }
                    if (dtoLinHasta.HasValue && dtoLinHasta.ToString().Replace("9", "").Replace(".", "").Replace(",", "").Replace("-", "").Length != 0)
                    {
                        dtoLinHastaParam = new UtilQuery.ParamValue { Name = "dtolinea", StrValue = dtoLinHasta.ToString(), Tipo = typeof(int), Value = dtoLinHasta };
                    }
                    // When neither facLinA nor facLinS is present, a plain facLin alias is used.
                    // Its own Contains check catches a facLin join the caller may already have.
                    if (!query.Contains("facLinA") && !query.Contains("facLinS"))
                    {
                        if (!query.Contains("facLin"))
                        {
                            query += " LEFT JOIN facturas_linea facLin ON facLin.Fecha = facturas_cabezal.Fecha AND facLin.tipodoc = facturas_cabezal.tipodoc AND facLin.Numero = facturas_cabezal.numero";
                        }
                        qOut = oUSql.ConcatDesdeHastaWithAnd("facLin", dtoLinDesdeParam, dtoLinHastaParam);
                    }
                    else
                    {
                        // When a line join already exists, it is reused. If both exist, the
                        // facLinS result replaces the facLinA one, because it is assigned second.
                        if (query.Contains("facLinA"))
                        {
                            qOut = oUSql.ConcatDesdeHastaWithAnd("facLinA", dtoLinDesdeParam, dtoLinHastaParam);
                        }
                        if (query.Contains("facLinS"))
                        {
                            qOut = oUSql.ConcatDesdeHastaWithAnd("facLinS", dtoLinDesdeParam, dtoLinHastaParam);
                        }
                    }
                }
                // Merges the line discount condition, or nothing if qOut was left empty.
                q2 = oUSql.ConcatStrWithAnd(q2, qOut);
                } else
                {
                    // The reader and command are disposed before throwing, because the usual
                    // dispose further down is skipped on this path.
                    dr.Dispose();
                    cmd.Dispose();
                    // The message includes the requested code.
                    throw new Exception("No existe el monitor de codigo: " + strCodMoni);
                }

                // The ordering is read from the reader while it still sits on the monitor's row,
                // so this call must stay before the reader is disposed.
                var order = GetOrderByMonitor(dr, pConnectionClass.OdbcConn, pProyeccionQuery);

                dr.Dispose();
                cmd.Dispose();

                // Busco los filtros que aplican a este monitor
                var cmdFiltros =
                    new OdbcCommand("select tipodoc from param_monitor_docsele where codmoni = ?" +
                        " and tipodoc<>''", pConnectionClass.OdbcConn);
                // A second query lists the document types chosen for this monitor. Rows with an
                // empty type are already excluded in the SQL.
                cmdFiltros.Parameters.AddWithValue("@codmoni", strCodMoni ?? "");
                var drFiltros = cmdFiltros.ExecuteReader();

                // Collects one "?" for each accepted type, for the IN list.
                var filtrosStr = "";
                string tipoDoc;
                while (drFiltros.Read())
                {
                    // Values are trimmed, and those that end up empty, such as all-space values,
                    // are skipped.
                    tipoDoc = ((string)drFiltros["tipodoc"]).Trim();
                    if (!string.IsNullOrEmpty(tipoDoc))
                    {
                        // Each type is added as a VarChar parameter in reading order, after every
                        // earlier parameter.
                        var tipoDocOdbc = new OdbcParameter("@tipodoc", OdbcType.VarChar);
                        tipoDocOdbc.Value = tipoDoc;
                        commandFacturas.Parameters.Add(tipoDocOdbc);
                        filtrosStr += "?, ";
                    }
                }
                if (!string.IsNullOrEmpty(filtrosStr))
                {
                    // Only the last comma is removed, so the trailing space stays. For example,
                    // "?, ?, " becomes "?, ? ".
                    filtrosStr = filtrosStr.Remove(filtrosStr.LastIndexOf(','), 1);

                    // Gives, for example, alias.tipodoc IN (?, ? ) on the main table alias.
                    filtrosStr = _AliasTabla + ".tipodoc IN (" + filtrosStr + ")";
                    // These placeholders come after all earlier ones in q2, just as their
                    // parameters follow in the command.
                    q2 = oUSql.ConcatStrWithAnd(q2, filtrosStr);
                }

                // The type reader and command are disposed once the list is built.
                drFiltros.Dispose();
                cmdFiltros.Dispose();

                // Agrego los filtros especializados de lectura de XML
                if (string.IsNullOrEmpty(psFiltrosXML) == false)
                {
                    // The XML filters get the query by ref, so they can add joins, and the
                    // command, for their own parameters. They run last, so their placeholders
                    // follow all the others.
                    q2 = AgregarFiltrosXML(q2, ref query, commandFacturas, pConnectionClass, psFiltrosXML);
                }

                // WHERE is added only when at least one condition was built. Otherwise the base
                // query returns every row.
                if (string.IsNullOrEmpty(q2) == false)
                {
                    query += " WHERE " + q2;
                }
                // The ordering text is appended as is, with no separator added here.
                if (string.IsNullOrEmpty(order) == false)
                {
                    query += order;
                }
                // Returns the finished text. It must be run with commandFacturas, whose parameters
                // now match its placeholders one for one.
                return query;

        }
        #endregion
    }
}
