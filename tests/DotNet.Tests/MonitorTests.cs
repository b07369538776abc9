/*
 * Checks MonitorDotNet, which turns a stored monitor definition into column headers and document
 * rows, together with its XML-filtered transaction searches. The constructor seeds the fixture
 * only while param_monitor is empty: billing and document parameters, five one-line documents
 * written by Documento, the M1 to M4 definitions with their document types, positioned items and
 * one title, and then Monitor.sql. Mostrar builds a fresh MonitorDotNet unless one is passed, and
 * Columnas and Celdas flatten a result into header names or one column's text, so the assertions
 * compare ordered arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALDataObject;
using PSIGContracts;
using Xunit;

namespace DotNet.Tests
{
    /// <summary>
    /// Five documents of one line each, the line's price plus 22% VAT, rounded to pesos:
    ///   2024-02-20 FC 5, client C1, seller V1, 150 -> 183
    ///   2024-03-01 FC 1, client C1, seller V1, 100 -> 122
    ///   2024-03-02 FC 2, client C2, seller V1,  50 ->  61
    ///   2024-03-03 FC 3, client C1, seller V2, 200 -> 244 (fulfilled)
    ///   2024-03-04 NC 4, client C1, seller V1,  10 ->  12
    /// Monitors: M1 shows date, type, number and client of March's FC, by client descending, the
    /// client's column titled "Cliente"; M2 shows the total to pay of the FC; M3 shows March's FC
    /// by total descending without showing it; M4 shows every document with a routine column.
    /// Monitor.sql adds five May documents, two July ones, three at year end and the monitors
    /// N0 to N13.
    /// </summary>
    public class MonitorTests : IClassFixture<BaseDatos>
    {
        private readonly BaseDatos mBD;

        public MonitorTests(BaseDatos pBD)
        {
            this.mBD = pBD;
            // This guard makes the seeding run once for the shared fixture, although xUnit builds
            // the class for every test.
            if (Convert.ToInt32(pBD.Escalar("SELECT count(*) FROM param_monitor")) > 0) return;
            // $ rounds to 1 and U$S to 0.01, which is why totals in $ come out in whole pesos,
            // e.g. 50 × 1.22 = 61.
            pBD.Ejecutar("INSERT INTO paramfac (moneda1, redto1, moneda2, redto2) VALUES ('$', 1, 'U$S', 0.01)");
            pBD.Ejecutar("INSERT INTO param_sistema (version) VALUES ('5.2')");
            // Each document type that the seeded documents use gets a parameter row.
            pBD.Ejecutar("INSERT INTO paramdoc (tipodoc, ivaincl, impadicincl, relivaimpadic, redondeo, multlineas) VALUES ('FC', 3, 3, 1, 1, 'N'), ('NC', 3, 3, 1, 1, 'N')");
            this.Documento(new DateTime(2024, 2, 20), "FC", 5, "C1", "V1", 150, "");
            this.Documento(new DateTime(2024, 3, 1), "FC", 1, "C1", "V1", 100, "");
            this.Documento(new DateTime(2024, 3, 2), "FC", 2, "C2", "V1", 50, "");
            this.Documento(new DateTime(2024, 3, 3), "FC", 3, "C1", "V2", 200, "X");
            this.Documento(new DateTime(2024, 3, 4), "NC", 4, "C1", "V1", 10, "");

            // fechadesde and fechahasta are yyyymmdd integers that limit M1 to March; ordenc1 10
            // with ascdes1 D sorts descending on the item at position 10, the client column, which
            // puts C2 first.
            pBD.Ejecutar("INSERT INTO param_monitor (codmoni, descmoni, fechadesde, fechahasta, ordenc1, ascdes1) VALUES ('M1', 'Ventas de marzo', 20240301, 20240331, 10, 'D')");
            pBD.Ejecutar("INSERT INTO param_monitor (codmoni, descmoni) VALUES ('M2', 'Totales')");
            // M3 sorts on position 44, where it has no item, so it orders by the total to pay
            // without showing it.
            pBD.Ejecutar("INSERT INTO param_monitor (codmoni, descmoni, fechadesde, fechahasta, ordenc1, ascdes1) VALUES ('M3', 'Por total', 20240301, 20240331, 44, 'D')");
            // M4 names a routine, and its item at position 53 becomes the routine column columna1.
            pBD.Ejecutar("INSERT INTO param_monitor (codmoni, descmoni, rutinac) VALUES ('M4', 'Rutina', 'CargaMonitor')");
            pBD.Ejecutar("INSERT INTO param_monitor_docsele (codmoni, tipodoc) VALUES ('M1', 'FC'), ('M2', 'FC'), ('M3', 'FC')");
            // Items 1 to 3 at positions 1 to 3 give the fecha, tipodoc and numero columns that
            // every monitor here starts with; M2's item at 44 adds TotalAPagar.
            pBD.Ejecutar("INSERT INTO param_monitor_items (codmoni, item, posicion) VALUES ('M1', 1, 1), ('M1', 2, 2), ('M1', 3, 3), ('M1', 4, 10), " +
                "('M2', 1, 1), ('M2', 2, 2), ('M2', 3, 3), ('M2', 4, 44), ('M3', 1, 1), ('M3', 2, 2), ('M3', 3, 3), ('M4', 1, 1), ('M4', 2, 2), ('M4', 3, 3), ('M4', 4, 53)");
            // Gives M1's fourth column the header Cliente in place of its default name.
            pBD.Ejecutar("INSERT INTO param_monitor_titulos (codmoni, posicion, titulo) VALUES ('M1', 4, 'Cliente')");
            pBD.Cargar("Monitor.sql");
        }

        private void Documento(DateTime pFecha, string pTipoDoc, int pNumero, string pCliente, string pVendedor, double pPrecio, string pCumplido)
        {
            // The arguments bind in order to the ? placeholders (date, type, number, client,
            // seller and the fulfilled flag), and the rest is fixed: local currency at rate 1, 22%
            // VAT and no discount.
            this.mBD.Ejecutar("INSERT INTO facturas_cabezal (fecha, tipodoc, numero, cliente, vendedor, cumplido, anulada, moneda, tipocambio, iva1, dtoglobal, redondeo, lineas, impunuevo) " +
                "VALUES (?, ?, ?, ?, ?, ?, 'N', '$', 1, 22, 0, 0, 1, 'N')", pFecha, pTipoDoc, pNumero, pCliente, pVendedor, pCumplido);
            // A single line with quantity 1 makes the line price the document's net amount.
            this.mBD.Ejecutar("INSERT INTO facturas_linea (fecha, tipodoc, numero, posicion, codlinea, articulo, precio, cantidad, cantidadini, dtolinea, aplicadtog, iva, bromatolog) " +
                "VALUES (?, ?, ?, 1, 11, 'ART1', ?, 1, 1, 0, 'N', 1, 0)", pFecha, pTipoDoc, pNumero, pPrecio);
        }

        private MonitorDotNet Monitor()
        {
            return new MonitorDotNet(this.mBD.ConnectionString);
        }

        private MonitorContract Mostrar(string pCodMoni, string pFiltrosXML = "", MonitorDotNet pMonitor = null)
        {
            // Reuses pMonitor when one is given, so a test can run two monitors on the same
            // instance.
            return (pMonitor ?? this.Monitor()).GetFacturas_Monitor(pCodMoni, this.mBD.Conexion, this.mBD.Nombre, false, pFiltrosXML);
        }

        private static string[] Columnas(MonitorContract pMonitor)
        {
            return pMonitor.Cabezal.Select(h => h.NombreColumna).ToArray();
        }

        private static string[] Celdas(MonitorContract pMonitor, int pColumna)
        {
            // Reads ValorStr of the given column index in every row.
            return pMonitor.Filas.Select(f => f.Datos[pColumna].ValorStr).ToArray();
        }

        [Fact]
        public void ListsTheMonitors()
        {
            List<string> wMonitores = this.Monitor().GetMonitoresOrigen(this.mBD.Conexion);

            // OrderBy then Take(4) keeps the M monitors, since the N monitors from Monitor.sql
            // sort after them.
            Assert.Equal(new[] { "M1 | Ventas de marzo", "M2 | Totales", "M3 | Por total", "M4 | Rutina" }, wMonitores.OrderBy(m => m).Take(4));
        }

        [Fact]
        public void ShowsTheMonitorsDocumentsNarrowedByTheFilterXml()
        {
            // Seller V1 with numbers 1:3 leaves FC 1 and FC 2, because FC 3 is V2's; M1's
            // client-descending sort puts C2's FC 2 first.
            MonitorContract wMonitor = this.Monitor().GetFacturas_Monitor("M1", this.mBD.Conexion, this.mBD.Nombre, false,
                "<RangoTransacciones><Numero>1:3</Numero><Vendedor>V1</Vendedor></RangoTransacciones>");

            Assert.Equal(new[] { "fecha", "tipodoc", "numero", "Cliente" }, Columnas(wMonitor));
            // The row's Numero is a double.
            Assert.Equal(new[] { 2.0, 1.0 }, wMonitor.Filas.Select(f => f.Numero));
            Assert.Equal(new[] { "C2", "C1" }, Celdas(wMonitor, 3));
            Assert.Equal(new DateTime(2024, 3, 2), wMonitor.Filas[0].Datos[0].ValorDateTime);
            // The number cell is typed as int in ValorInt.
            Assert.Equal(2, wMonitor.Filas[0].Datos[2].ValorInt);

            MonitorContract wSinFiltro = this.Monitor().GetFacturas_Monitor("M1", this.mBD.Conexion, this.mBD.Nombre, false, "");
            // Without a filter all three March FC documents show; FC 5 is from February and NC 4
            // is not of type FC.
            Assert.Equal(new[] { "C2", "C1", "C1" }, Celdas(wSinFiltro, 3));
            // An unknown code throws with the code in the message.
            Assert.Equal("No existe el monitor de codigo: M9",
                Assert.Throws<Exception>(() => this.Monitor().GetFacturas_Monitor("M9", this.mBD.Conexion, this.mBD.Nombre, false, "")).Message);
        }

        [Fact]
        public void ShowsAsManyRowsAsAskedWithTheRoutineColumnFilled()
        {
            // The int overload caps the rows at 2; M4 has no date range or type, and the two
            // earliest documents come first.
            MonitorContract wMonitor = this.Monitor().GetFacturas_Monitor("M4", 2, this.mBD.Conexion, this.mBD.Nombre, false);

            Assert.Equal(new[] { "fecha", "tipodoc", "numero", "columna1" }, Columnas(wMonitor));
            Assert.True(wMonitor.Cabezal[3].llamarRutina);
            Assert.Equal(new[] { 5.0, 1.0 }, wMonitor.Filas.Select(f => f.Numero));
            // The routine fills the column with the document's type and number.
            Assert.Equal(new[] { "FC 5", "FC 1" }, Celdas(wMonitor, 3));
        }

        [Fact]
        public void NarrowsTheMonitorToAClientASellerAndDates()
        {
            // Client C1 and seller V1 over February and March select FC 5 and FC 1; FC 3 belongs
            // to V2, and NC 4 is excluded by M2's FC type.
            MonitorContract wMonitor = this.Monitor().GetMonitor_ClienteFecha("M2", "C1", "V1", new DateTime(2024, 2, 1), new DateTime(2024, 3, 31),
                this.mBD.Conexion, this.mBD.Nombre, false);

            Assert.Equal(new[] { "fecha", "tipodoc", "numero", "TotalAPagar" }, Columnas(wMonitor));
            Assert.Equal(new[] { 5.0, 1.0 }, wMonitor.Filas.Select(f => f.Numero));
            // Totals to pay: 150 × 1.22 = 183 and 100 × 1.22 = 122.
            Assert.Equal(new double?[] { 183, 122 }, wMonitor.Filas.Select(f => f.Datos[3].ValorDouble));
        }

        [Fact]
        public void SortsByAColumnTheMonitorDoesNotShow()
        {
            MonitorContract wMonitor = this.Monitor().GetFacturas_Monitor("M3", this.mBD.Conexion, this.mBD.Nombre, false, null);

            Assert.Equal(new[] { "fecha", "tipodoc", "numero" }, Columnas(wMonitor));
            // Sorted by total descending, 244, 122 and 61 give FC 3, 1, 2, although no column
            // shows the total.
            Assert.Equal(new[] { 3.0, 1.0, 2.0 }, wMonitor.Filas.Select(f => f.Numero));
            // The hidden sort value adds no cell to any row.
            Assert.All(wMonitor.Filas, f => Assert.Equal(3, f.Datos.Count));
        }

        [Fact]
        public void FindsTheTransactionsOfATotalToPayRange()
        {
            // The range 100:200 keeps 183 and 122, while 244 and 61 fall outside it.
            List<TransaccionContract> wTransacciones = this.Monitor().GetMonitorTransacciones(
                "<RangoTransacciones><TipoDoc>FC</TipoDoc><TotalAPagar>100:200</TotalAPagar></RangoTransacciones>", this.mBD.Conexion, this.mBD.Nombre, false);

            Assert.Equal(new[] { 5, 1 }, wTransacciones.Select(t => t.Numero));
            Assert.Equal(new[] { 183.0, 122.0 }, wTransacciones.Select(t => Math.Round(t.TotalAPagar, 2)));
        }

        [Fact]
        public void FindsTheKeysOfTheTransactionsNotOrPartlyFulfilled()
        {
            // In March for client C1, FC 3 is marked fulfilled and FC 2 belongs to C2, so FC 1 and
            // NC 4 remain; each key is date, type and number.
            List<PKTransaccionContract> wClaves = this.Monitor().GetMonitorPKTransacciones(
                "<RangoTransacciones><Fecha>2024-03-01:2024-03-31</Fecha><Cliente>C1</Cliente><Cumplimiento><nocumplido>true</nocumplido><parcialmentecumplido>true</parcialmentecumplido></Cumplimiento></RangoTransacciones>",
                this.mBD.Conexion, this.mBD.Nombre, false);

            Assert.Equal(new[] { (new DateTime(2024, 3, 1), "FC", 1), (new DateTime(2024, 3, 4), "NC", 4) }, wClaves.Select(k => (k.Fecha, k.TipoDoc, k.Numero)));
        }

        [Fact]
        public void FindsTheInvoicesOfATotalToPay()
        {
            // A single value without a colon matches that exact total, 244, which is FC 3's.
            List<FacturaContract> wFacturas = this.Monitor().GetMonitorTransaccionesContratoViejo(
                "<RangoTransacciones><Vendedor>V2</Vendedor><TotalAPagar>244</TotalAPagar></RangoTransacciones>", this.mBD.Conexion, this.mBD.Nombre, false);

            FacturaContract wFactura = Assert.Single(wFacturas);
            Assert.Equal((3, "C1", 244.0), (wFactura.Numero, wFactura.Cliente, Math.Round(wFactura.TotalAPagar, 2)));
        }

        [Fact]
        public void NarrowsTheMonitorToTheLinesFamilyAndDiscount()
        {
            Assert.Equal(new[] { 10.0, 12.0 }, this.Mostrar("N1").Filas.Select(f => f.Numero));
            Assert.Empty(this.Mostrar("N6").Filas);
        }

        [Fact]
        public void ShowsTheWriteDateOfEachDocument()
        {
            DateTime?[] wFechas = { new DateTime(2024, 4, 29), new DateTime(2024, 5, 9), new DateTime(2024, 5, 14), new DateTime(2024, 5, 31) };
            Assert.Equal(wFechas, this.Mostrar("N2").Filas.Select(f => f.Datos[3].ValorDateTime));
            Assert.Equal(wFechas, this.Mostrar("N3").Filas.Select(f => f.Datos[4].ValorDateTime));
        }

        [Fact]
        public void SortsBySellerAndClientNameOrByNumberAndWriteDateWithoutShowingThem()
        {
            // Each tuple pairs a monitor with its expected order; all of them show three columns,
            // so the sort keys stay hidden.
            foreach ((string wCodMoni, double[] wNumeros) in new[] { ("N4", new[] { 13.0, 10.0, 9.0, 11.0 }), ("N7", new[] { 13.0, 11.0, 10.0, 9.0 }),
                ("N13", new[] { 9.0, 10.0, 11.0, 12.0, 13.0 }) })
            {
                MonitorContract wMonitor = this.Mostrar(wCodMoni);

                Assert.Equal(new[] { "fecha", "tipodoc", "numero" }, Columnas(wMonitor));
                Assert.Equal(wNumeros, wMonitor.Filas.Select(f => f.Numero));
                Assert.All(wMonitor.Filas, f => Assert.Equal(3, f.Datos.Count));
            }
        }

        [Fact]
        public void ShowsADocumentWithTwoLinksOnce()
        {
            Assert.Equal(new[] { 9.0, 10.0, 11.0, 12.0, 13.0 }, this.Mostrar("N5").Filas.Select(f => f.Numero));
            Assert.Equal(new[] { 12.0 }, this.Mostrar("N11").Filas.Select(f => f.Numero));
        }

        [Fact]
        public void ShowsTheNamesOfACurrencyAndAClientOfOneCodeAndOfAStore()
        {
            MonitorContract wMonitor = this.Mostrar("N8");

            Assert.Equal(new[] { "Pesos" }, Celdas(wMonitor, 3));
            Assert.Equal(new[] { "Carlos" }, Celdas(wMonitor, 4));
            Assert.Equal(new[] { "Centro" }, Celdas(wMonitor, 5));
        }

        [Fact]
        public void SortsByAWriteDateOneDocumentLacksAndShowsItsMissingPaymentTerms()
        {
            MonitorContract wMonitor = this.Mostrar("N9");

            Assert.Equal(new[] { 13.0, 11.0, 10.0, 9.0, 14.0 }, wMonitor.Filas.Select(f => f.Numero));
            // The document without payment terms sorts last in N9 and shows an empty cell.
            Assert.Equal(new[] { "CR", "CR", "CO", "CR", "" }, Celdas(wMonitor, 3));
            Assert.Equal(new[] { 16.0, 17.0, 18.0 }, this.Mostrar("N12").Filas.Select(f => f.Numero));
        }

        [Fact]
        public void SortsBySellerWithoutShowingItBesideARoutineColumnWithNoRoutine()
        {
            MonitorContract wMonitor = this.Mostrar("N10");

            Assert.Equal(new[] { "fecha", "tipodoc", "numero", "columna1" }, Columnas(wMonitor));
            Assert.Equal(new[] { 10.0, 13.0, 9.0, 11.0 }, wMonitor.Filas.Select(f => f.Numero));
            // idColumna runs only from 0 to 2, so the routine column, which has no routine, gets
            // no cell in any row.
            Assert.All(wMonitor.Filas, f => Assert.Equal(new[] { 0, 1, 2 }, f.Datos.Select(d => d.idColumna)));
        }

        [Fact]
        public void FindsTheNotFulfilledOfACurrencyAnExtraDatumOrPaymentTerms()
        {
            // {0} receives the extra filter element, while the date window and the not-fulfilled
            // condition stay fixed.
            string wRango = "<RangoTransacciones><Fecha>2024-04-30:2024-06-01</Fecha>{0}<Cumplimiento><nocumplido>true</nocumplido></Cumplimiento></RangoTransacciones>";
            Func<string, IEnumerable<int>> wNumeros = pFiltro => this.Monitor().GetMonitorTransacciones(string.Format(wRango, pFiltro), this.mBD.Conexion, this.mBD.Nombre, false).Select(t => t.Numero);

            Assert.Equal(new[] { 10, 13 }, wNumeros("<Moneda>$</Moneda>"));
            Assert.Equal(new[] { 10 }, wNumeros("<DatoAux1>X1</DatoAux1>"));
            Assert.Equal(new[] { 13 }, wNumeros("<FormaPago>CR</FormaPago>"));
            // Monitor N0 given the same XML returns the same documents as the transaction search.
            Assert.Equal(new[] { 10.0, 13.0 }, this.Mostrar("N0", string.Format(wRango, "<Moneda>$</Moneda>")).Filas.Select(f => f.Numero));
        }

        [Fact]
        public void ShowsOneMonitorAfterAnotherOnOneInstance()
        {
            MonitorDotNet wMonitor = this.Monitor();
            // The first result is discarded: what matters is that running N0 next on the same
            // instance still gives all five documents and N0's own third column.
            this.Mostrar("M3", "", wMonitor);
            MonitorContract wSegundo = this.Mostrar("N0", "", wMonitor);

            Assert.Equal(new[] { 9.0, 10.0, 11.0, 12.0, 13.0 }, wSegundo.Filas.Select(f => f.Numero));
            Assert.Equal(new[] { "--- TC", "--- NC", "--- PC", "--- TC", "--- NC" }, Celdas(wSegundo, 3));
        }
    }
}
