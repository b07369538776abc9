/*
 * Tests of the invoice calculation over documents read with DALFactura. CalculoVirtualDotNet
 * builds a FacturaContract or a TransaccionContract with line amounts, tax totals, discounts,
 * rounding, payments and links, and CalculoVirtualAuxiliar recalculates a transaction. The
 * constructor seeds the invoice and document parameters and nine documents once per fixture
 * database. Calculo reads one header by date, type and number into a new calculator, and Factura
 * and Transaccion run the two calculations on it, so most tests check that both forms agree. The
 * rounding steps come from paramfac, so the test that changes them puts them back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Odbc;
using System.Linq;
using DALDataObject;
using DALDataObjectEspecificos;
using DBClases;
using PSIGContracts;
using Xunit;

namespace DotNet.Tests
{
    /// <summary>
    /// An invoice of two lines: 3 x 100 at VAT slot 1 (22%) and additional-tax slot 1 (4%) with a
    /// 10% line discount, and 2 x 50 at VAT slot 2 (10%); 5% global discount. By hand, with VAT
    /// added on top (document FC):
    ///   line 1: gross 300, line discount 30, global 13.5, net 256.5, VAT 56.43, additional 10.26
    ///   line 2: gross 100, global 5, net 95, VAT 9.5
    ///   net 351.5 + VAT 65.93 + additional 10.26 = 427.69, which pesos ($, step 1) round to 428.
    /// With prices that include the VAT (document FI: 122 and 55), the nets and the VAT are the
    /// same and the total is the gross with VAT less the global discount: 439.4 - 21.97 = 417.43.
    /// </summary>
    public class CalculoVirtualTests : IClassFixture<BaseDatos>
    {
        private static readonly DateTime Fecha = new DateTime(2024, 3, 15);
        private readonly BaseDatos mBD;
        private readonly DALFactura mDAL = new DALFactura();

        public CalculoVirtualTests(BaseDatos pBD)
        {
            this.mBD = pBD;
            // xUnit builds a new instance for each test but shares the fixture database, so
            // seeding runs only while paramfac is empty.
            if (Convert.ToInt32(pBD.Escalar("SELECT count(*) FROM paramfac")) > 0) return;
            // Rounding steps per currency: pesos to 1, U$S to 0.01. EUR has no row, which is why
            // FC 1004 fails.
            pBD.Ejecutar("INSERT INTO paramfac (moneda1, redto1, moneda2, redto2) VALUES ('$', 1, 'U$S', 0.01)");
            pBD.Ejecutar("INSERT INTO param_sistema (version) VALUES ('5.2')");
            // The datosaux1 value of FC is what the tests read back as the caption Orden de
            // compra, with only auxiliary datum 1 set to appear.
            pBD.Ejecutar("INSERT INTO paramdoc (tipodoc, ivaincl, impadicincl, relivaimpadic, redondeo, multlineas, datosaux1) VALUES ('FC', 3, 3, 1, 1, 'N', 'C20Orden de compra')");
            pBD.Ejecutar("INSERT INTO paramdoc (tipodoc, ivaincl, impadicincl, relivaimpadic, redondeo, multlineas) VALUES ('FI', 2, 1, 1, 2, 'N')");
            pBD.Ejecutar("INSERT INTO paramdoc (tipodoc, ivaincl, impadicincl, relivaimpadic, redondeo, multlineas) VALUES ('FN', 2, 2, 2, 2, 'N')");
            pBD.Ejecutar("INSERT INTO medios_pago_sistema (tipo, texto) VALUES (1, 'Efectivo')");
            // FC 1001 is the pesos invoice of the class summary; the rows below give it an extra
            // line datum, a payment and a link each way.
            this.Documento("FC", 1001, "$", 100, 50);
            pBD.Ejecutar("INSERT INTO masdatoslineas (fecha, tipodoc, numero, posicion, codlinea, tipomdlin, datos) VALUES (?, 'FC', 1001, 1, 11, 'ML', 'lote 5')", Fecha);
            pBD.Ejecutar("INSERT INTO mediosdepago (fecha, tipodoc, numero, tipomov, codigo, moneda, impmoneorig, importepesos) VALUES (?, 'FC', 1001, 1, 'EF', 'U$S', 100, 4000)", Fecha);
            pBD.Ejecutar("INSERT INTO facturas_enlaces (fecha, tipodoc, numero, fechaenlace, tipodocenlace, numeroenlace) VALUES (?, 'FC', 1001, ?, 'R', 55)", Fecha, Fecha.AddDays(-5));
            // A credit note NC 7 that points at FC 1001, so it shows among FC 1001's Enlazados,
            // while the row above shows among its Enlaces.
            pBD.Ejecutar("INSERT INTO facturas_enlaces (fecha, tipodoc, numero, fechaenlace, tipodocenlace, numeroenlace) VALUES (?, 'NC', 7, ?, 'FC', 1001)", Fecha.AddDays(5), Fecha);
            // 122 = 100 x 1.22 and 55 = 50 x 1.10: the FC prices with their VAT slot included.
            this.Documento("FI", 1002, "$", 122, 55);
            // The same invoice in U$S, whose 0.01 step leaves 427.69 unrounded; 1004 uses EUR,
            // which has no step.
            this.Documento("FC", 1003, "U$S", 100, 50);
            this.Documento("FC", 1004, "EUR", 100, 50);
            pBD.Ejecutar("INSERT INTO facturas_cabezal (fecha, tipodoc, numero, serie, moneda, tipocambio, iva1, iva2, iva3, bromatolog4, bromatolog10, dtoglobal, redondeo, lineas, impunuevo) " +
                "VALUES (?, 'FC', 1005, 'A', 'U$S', 40, 22, 10, 5, 6, 3, 0, 0.01, 2, 'N')", Fecha);
            pBD.Ejecutar("INSERT INTO facturas_linea (fecha, tipodoc, numero, posicion, codlinea, articulo, precio, cantidad, cantidadini, dtolinea, aplicadtog, iva, bromatolog) " +
                "VALUES (?, 'FC', 1005, 1, 11, 'ART1', 100, 1, 1, 0, 'N', 3, 4), (?, 'FC', 1005, 2, 12, 'ART2', 50, 2, 2, 0, 'N', 1, 0)", Fecha, Fecha);
            this.Documento("FI", 1006, "$", 122, 55);
            pBD.Ejecutar("UPDATE facturas_cabezal SET dtoglobal = 100 WHERE numero = 1006");
            this.Documento("FC", 1007, "$", 100, 50);
            pBD.Ejecutar("UPDATE facturas_cabezal SET exentoiva = 'S', exentoimpadic = 'N' WHERE numero = 1007");
            pBD.Ejecutar("INSERT INTO facturas_cabezal (fecha, tipodoc, numero, serie, moneda, tipocambio, iva1, bromatolog1, dtoglobal, redondeo, lineas, impunuevo) " +
                "VALUES (?, 'FN', 1008, 'A', '$', 40, 22, 10, 0, 0.01, 1, 'S')", Fecha);
            pBD.Ejecutar("INSERT INTO facturas_linea (fecha, tipodoc, numero, posicion, codlinea, articulo, precio, cantidad, cantidadini, dtolinea, aplicadtog, iva, bromatolog) " +
                "VALUES (?, 'FN', 1008, 1, 11, 'ART1', 7, 1, 1, 0, 'N', 1, 1)", Fecha);
            // FC 1009: a single untaxed line of thirty million U$S, used by the rounding test.
            pBD.Ejecutar("INSERT INTO facturas_cabezal (fecha, tipodoc, numero, serie, moneda, tipocambio, dtoglobal, redondeo, lineas, impunuevo) VALUES (?, 'FC', 1009, 'A', 'U$S', 40, 0, 0.01, 1, 'N')", Fecha);
            pBD.Ejecutar("INSERT INTO facturas_linea (fecha, tipodoc, numero, posicion, codlinea, articulo, precio, cantidad, cantidadini, dtolinea, aplicadtog, iva, bromatolog) " +
                "VALUES (?, 'FC', 1009, 1, 11, 'ART1', 30000000, 1, 1, 0, 'N', 0, 0)", Fecha);
        }

        private void Documento(string pTipoDoc, int pNumero, string pMoneda, double pPrecio1, double pPrecio2)
        {
            this.mBD.Ejecutar("INSERT INTO facturas_cabezal (fecha, tipodoc, numero, serie, moneda, tipocambio, iva1, iva2, bromatolog1, dtoglobal, redondeo, lineas, impunuevo, pricuota, datoaux1, tipomdlin) " +
                "VALUES (?, ?, ?, 'A', ?, 40, 22, 10, 4, 5, 0.01, 2, 'N', 100, 'OC-77', 'ML')", Fecha, pTipoDoc, pNumero, pMoneda);
            this.mBD.Ejecutar("INSERT INTO facturas_linea (fecha, tipodoc, numero, posicion, codlinea, articulo, precio, cantidad, cantidadini, dtolinea, aplicadtog, iva, bromatolog, extension, extension2) " +
                "VALUES (?, ?, ?, 1, 11, 'ART1', ?, 3, 3, 10, 'S', 1, 1, 'A', 'B')", Fecha, pTipoDoc, pNumero, pPrecio1);
            this.mBD.Ejecutar("INSERT INTO facturas_linea (fecha, tipodoc, numero, posicion, codlinea, articulo, precio, cantidad, cantidadini, dtolinea, aplicadtog, iva, bromatolog) " +
                "VALUES (?, ?, ?, 2, 12, 'ART2', ?, 2, 2, 0, 'N', 2, 0)", Fecha, pTipoDoc, pNumero, pPrecio2);
        }

        private CalculoVirtualDotNet Calculo(string pTipoDoc, int pNumero)
        {
            CalculoVirtualDotNet wCalculo = new CalculoVirtualDotNet(this.mBD.ConnectionString);
            // GetFactura takes the date as a yyyy-MM-dd string and the number as text, and Single
            // requires exactly one header for the key.
            wCalculo.gDBFacturasCabezal = this.mDAL.GetFactura(Fecha.ToString("yyyy-MM-dd"), pTipoDoc, pNumero.ToString(), this.mBD.Conexion, this.mBD.Nombre, false).Single();
            return wCalculo;
        }

        private FacturaContract Factura(string pTipoDoc, int pNumero)
        {
            // ML is the line-data kind that FC 1001's extra datum was stored with.
            return this.Calculo(pTipoDoc, pNumero).CargarDatosACabezal(this.mBD.Conexion, this.mDAL, this.mBD.Nombre, "ML", false);
        }

        private TransaccionContract Transaccion(string pTipoDoc, int pNumero)
        {
            return this.Calculo(pTipoDoc, pNumero).CargarDatosACabezalTransacciones(this.mBD.Conexion, this.mDAL, this.mBD.Nombre, false);
        }

        [Fact]
        public void WorksOutTheInvoiceWithItsPaymentsAndLinks()
        {
            FacturaContract wF = this.Factura("FC", 1001);

            Assert.Equal(2, wF.Lineas.Count);
            Assert.Equal(256.5, wF.Lineas[0].NetoSIV, 2);
            Assert.Equal(56.43, wF.Lineas[0].Iva, 2);
            Assert.Equal(10.26, wF.Lineas[0].Brom, 2);
            Assert.Equal("lote 5", wF.Lineas[0].MasDatosLinea);
            // A and B from extension and extension2, followed by two empty fields.
            Assert.Equal("A;B;;", wF.Lineas[0].Extension);
            Assert.Equal(400, wF.SumaBrutoRSIV, 2);
            Assert.Equal(30, wF.SumaDesLinSIV, 2);
            // 18.5 is the global discount on both lines: 13.5 + 5.
            Assert.Equal(18.5, wF.SumaDesGloSIV, 2);
            Assert.Equal(351.5, wF.SumaNetoSIV, 2);
            // No line of FC 1001 uses VAT slot 0.
            Assert.Equal(0, wF.SumaNet0, 2);
            Assert.Equal(256.5, wF.SumaNet1, 2);
            Assert.Equal(56.43, wF.TotIva1, 2);
            Assert.Equal(95, wF.SumaNet2, 2);
            Assert.Equal(9.5, wF.TotIva2, 2);
            Assert.Equal(65.93, wF.TotIva, 2);
            Assert.Equal(256.5, wF.SumaNetBrom1, 2);
            Assert.Equal(10.26, wF.TotBrom1, 2);
            Assert.Equal(10.26, wF.TotBrom, 2);
            Assert.Equal(95, wF.SumaNetEBrom, 2);
            Assert.Equal(428, wF.TotalAPagar, 2);
            // TRedondeo is the rounded total less the exact one: 428 - 427.69 = 0.31.
            Assert.Equal(0.31, wF.TRedondeo, 2);
            Assert.Equal(328, wF.SegundaCuo, 2);
            Assert.Equal("A", wF.Serie);
            Assert.Equal("Orden de compra", wF.CaptionDatoAux1);
            Assert.Equal("OC-77", wF.DatoAux1);
            Assert.True(wF.VaDatoAux1);
            Assert.False(wF.VaDatoAux2);

            MedioDePagoContract wPago = Assert.Single(wF.MediosDePago);
            Assert.Equal("Efectivo", wPago.TipoMovDescripcion);
            // 4000 pesos for 100 U$S gives a rate of 40.
            Assert.Equal(40, wPago.Cotizacion, 2);
            FacturasEnlacesContract wEnlace = Assert.Single(wF.Enlaces);
            // FC 1001's own link points at R 55 five days earlier, and NC 7, dated five days
            // later, is what links to it.
            Assert.Equal(("R", 55, Fecha.AddDays(-5)), (wEnlace.TipoDoc, wEnlace.Numero, wEnlace.Fecha));
            EnlazadoContract wEnlazado = Assert.Single(wF.Enlazados);
            Assert.Equal(("NC", 7, Fecha.AddDays(5)), (wEnlazado.TipoDoc, wEnlazado.Numero, wEnlazado.Fecha));
        }

        [Fact]
        public void GetsTheInvoiceByKeyAndFromRowsAlreadyRead()
        {
            CalculoVirtualDotNet wCalculo = new CalculoVirtualDotNet(this.mBD.ConnectionString);
            // By key with no rows supplied; the cast of null selects the overload that takes
            // DataRow rows.
            List<FacturaContract> wPorClave = wCalculo.GetFacturaContract("2024-03-15", "FC", "1001", this.mBD.Conexion, (List<DataRow>)null, this.mBD.Nombre, false);
            Assert.Equal(428, Assert.Single(wPorClave).TotalAPagar, 2);

            DataTable wTabla = new DataTable();
            // Whole header rows already read: the key arguments are null and the result follows
            // the row order, 1001 then 1003.
            new OdbcDataAdapter("SELECT * FROM facturas_cabezal WHERE numero IN (1001, 1003) ORDER BY numero", this.mBD.Conexion.OdbcConn).Fill(wTabla);
            List<FacturaContract> wDeFilas = wCalculo.GetFacturaContract(null, null, null, this.mBD.Conexion, wTabla.Rows.Cast<DataRow>().ToList(), this.mBD.Nombre, false);
            Assert.Equal(new[] { 1001, 1003 }, wDeFilas.Select(f => f.Numero));
            Assert.Equal(428, wDeFilas[0].TotalAPagar, 2);

            using (OdbcDataReader wReader = UtilDAL.Comando(this.mBD.Conexion, "SELECT fecha, tipodoc, numero FROM facturas_cabezal WHERE numero = ?", 1003).ExecuteReader())
            {
                // The reader is moved onto its row before it is passed. 1003 is in U$S, so its
                // total stays 427.69.
                Assert.True(wReader.Read());
                List<FacturaContract> wDeReader = wCalculo.GetFacturaContract("2024-03-15", "FC", "1003", this.mBD.Conexion, new List<OdbcDataReader> { wReader }, this.mBD.Nombre, false);
                Assert.Equal(427.69, Assert.Single(wDeReader).TotalAPagar, 2);
            }
        }

        [Fact]
        public void WorksOutTheTransactionWithItsPaymentsAndLinks()
        {
            TransaccionContract wT = this.Transaccion("FC", 1001);

            Assert.Equal(2, wT.Lineas.Count);
            Assert.Equal(256.5, wT.Lineas[0].NetoSIV, 2);
            Assert.Equal(56.43, wT.Lineas[0].IvaIndice, 2);
            Assert.Equal(10.26, wT.Lineas[0].Adicional, 2);
            Assert.Equal(400, wT.SumaBrutoRSIV, 2);
            Assert.Equal(30, wT.SumaDesLinSIV, 2);
            Assert.Equal(18.5, wT.SumaDesGloSIV, 2);
            Assert.Equal(351.5, wT.SumaNetoSIV, 2);
            // SumaNet and TotalesIva are indexed by VAT slot: index 0 is the unused slot, and 1
            // and 2 match SumaNet1 and SumaNet2 of the invoice form.
            Assert.Equal(0, wT.SumaNet[0].SumaNeto, 2);
            Assert.Equal(256.5, wT.SumaNet[1].SumaNeto, 2);
            Assert.Equal(56.43, wT.TotalesIva[1].TotIva, 2);
            Assert.Equal(95, wT.SumaNet[2].SumaNeto, 2);
            Assert.Equal(9.5, wT.TotalesIva[2].TotIva, 2);
            Assert.Equal(65.93, wT.TotIva, 2);
            Assert.Equal(256.5, wT.SumaNetAdicionales[1].SumaNetoAdicional, 2);
            Assert.Equal(10.26, wT.TotalesAdicional[1].TotAdicional, 2);
            Assert.Equal(10.26, wT.TotAdic, 2);
            Assert.Equal(95, wT.SumaNetEAdic, 2);
            Assert.Equal(428, wT.TotalAPagar, 2);
            Assert.Equal(0.31, wT.TRedondeo, 2);
            Assert.Equal("Orden de compra", Assert.Single(wT.CaptionDatoAux).DatoAux);
            // Only auxiliary datum 1 is configured for FC.
            Assert.Equal(1, Assert.Single(wT.VaDatosAuxiliares).Posicion);

            Assert.Equal("Efectivo", Assert.Single(wT.MediosDePago).TipoMovDescripcion);
            Assert.Equal(55, Assert.Single(wT.Enlaces).Numero);
            Assert.Equal(7, Assert.Single(wT.Enlazados).Numero);
        }

        [Fact]
        public void CountsVatSlot3AndAdditionalSlot4OnceInTheTransaction()
        {
            FacturaContract wF = this.Factura("FC", 1005);
            TransaccionContract wT = this.Transaccion("FC", 1005);

            Assert.Equal(27, wF.TotIva, 2);
            Assert.Equal(6, wF.TotBrom, 2);
            Assert.Equal(233, wF.TotalAPagar, 2);
            Assert.Equal(5, wT.TotalesIva[3].TotIva, 2);
            // The transaction must count slot 3 and additional slot 4 exactly once, giving the
            // same 27 and 6 as the invoice form.
            Assert.Equal(wF.TotIva, wT.TotIva, 2);
            Assert.Equal(6, wT.TotAdic, 2);
            Assert.Equal(233, wT.TotalAPagar, 2);
            // Position 10 carries the 3 stored in bromatolog10 of FC 1005's header.
            Assert.Equal((10, 3.0), (wT.ImpuestosAdicionales[10].Posicion, wT.ImpuestosAdicionales[10].ImpuestoAdicional));
        }

        [Fact]
        public void TakesTheVatOutOfPricesThatIncludeIt()
        {
            FacturaContract wF = this.Factura("FI", 1002);
            TransaccionContract wT = this.Transaccion("FI", 1002);

            // PrecioSIV is the price without VAT: 122 / 1.22 = 100.
            Assert.Equal(100, wF.Lineas[0].PrecioSIV, 2);
            Assert.Equal(351.5, wF.SumaNetoSIV, 2);
            Assert.Equal(95, wF.SumaNet2, 2);
            Assert.Equal(9.5, wF.TotIva2, 2);
            Assert.Equal(65.93, wF.TotIva, 2);
            Assert.Equal(0, wF.TotBrom, 2);
            Assert.Equal(417.43, wF.TotalAPagar, 2);
            // Though FI 1002 is in pesos, its total is not rounded to a whole peso, so TRedondeo
            // is 0.
            Assert.Equal(0, wF.TRedondeo, 2);

            Assert.Equal(100, wT.Lineas[0].PrecioSIV, 2);
            Assert.Equal(351.5, wT.SumaNetoSIV, 2);
            Assert.Equal(95, wT.SumaNet[2].SumaNeto, 2);
            Assert.Equal(9.5, wT.TotalesIva[2].TotIva, 2);
            Assert.Equal(65.93, wT.TotIva, 2);
            Assert.Equal(0, wT.TotAdic, 2);
            Assert.Equal(417.43, wT.TotalAPagar, 2);
        }

        [Fact]
        public void RoundsTheTotalToTheStepOfTheDocumentsCurrency()
        {
            FacturaContract wF = this.Factura("FC", 1003);
            TransaccionContract wT = this.Transaccion("FC", 1003);

            Assert.Equal("U$S", wF.Moneda);
            Assert.Equal(40, wF.TipoCambio, 2);
            Assert.Equal(427.69, wF.TotalAPagar, 2);
            Assert.Equal(0, wF.TRedondeo, 2);
            Assert.Equal(427.69, wT.TotalAPagar, 2);
            Assert.Equal(0, wT.TRedondeo, 2);
            // FC 1009: thirty million at a step of 0.01 is more steps than an int holds.
            Assert.Equal(30000000, this.Factura("FC", 1009).TotalAPagar, 2);

            // EUR has no paramfac step, so both calculations fail with the same message.
            Exception wEx = Assert.Throws<Exception>(() => this.Factura("FC", 1004));
            Assert.Equal("No se puede obtener el redondeo", wEx.Message);
            wEx = Assert.Throws<Exception>(() => this.Transaccion("FC", 1004));
            Assert.Equal("No se puede obtener el redondeo", wEx.Message);
        }

        /// <summary>
        /// Lines attached to the transaction are calculated again as they are; a currency with no
        /// step then fails as it does on the first calculation, not with the step of the last one.
        /// </summary>
        [Fact]
        public void RecalculatesATransactionWithItsLinesAttached()
        {
            // A transaction already calculated, with its lines attached, is what CalcularVirtual
            // receives below.
            TransaccionContract wT = this.Transaccion("FC", 1001);
            Hashtable wParamDoc = new Hashtable();
            this.mDAL.GetParamDoc("FC", this.mBD.Conexion, wParamDoc, this.mBD.Nombre, false);
            // FC's document parameters are read into a Hashtable keyed by document type, and that
            // entry is handed to the auxiliary calculator.
            CalculoVirtualAuxiliar wCalculo = new CalculoVirtualAuxiliar(this.mBD.Conexion, this.mDAL, (DBParamDoc)wParamDoc["FC"], this.mBD.Nombre, false);

            wCalculo.CalcularVirtual(wT, this.mBD.Nombre, "", true, 2, false, this.mBD.Conexion);
            // The recalculation keeps two lines and one auxiliary datum rather than adding them
            // again.
            Assert.Equal(2, wT.Lineas.Count);
            Assert.Equal(65.93, wT.TotIva, 2);
            Assert.Equal(428, wT.TotalAPagar, 2);
            Assert.Single(wT.VaDatosAuxiliares);

            // Only the currency changes, to one with no step; the call must fail even though the
            // same calculator rounded in pesos just before.
            wT.Moneda = "EUR";
            Exception wEx = Assert.Throws<Exception>(() => wCalculo.CalcularVirtual(wT, this.mBD.Nombre, "", true, 2, false, this.mBD.Conexion));
            Assert.Equal("No se puede obtener el redondeo", wEx.Message);
        }

        /// <summary>
        /// A global discount of 100 takes what the line discount leaves: 270 and 100 without VAT,
        /// 329.4 and 110 with it, so nothing is left to pay.
        /// </summary>
        [Fact]
        public void AGlobalDiscountOf100LeavesNothingToPay()
        {
            FacturaContract wF = this.Factura("FI", 1006);
            TransaccionContract wT = this.Transaccion("FI", 1006);

            // 370 = 400 gross less the 30 line discount, leaving 0 to pay.
            Assert.Equal((30.0, 370.0, 0.0), (wF.SumaDesLinSIV, wF.SumaDesGloSIV, wF.TotalAPagar));
            Assert.Equal((30.0, 370.0, 0.0), (wT.SumaDesLinSIV, wT.SumaDesGloSIV, wT.TotalAPagar));
        }

        /// <summary>
        /// Exempt from VAT only: line 1 still bears its additional tax, 4% of 256.5 = 10.26, and
        /// the total is 351.5 + 10.26 = 361.76, which pesos round to 362.
        /// </summary>
        [Fact]
        public void AnInvoiceExemptFromVatOnlyBearsTheAdditionalTax()
        {
            FacturaContract wF = this.Factura("FC", 1007);
            TransaccionContract wT = this.Transaccion("FC", 1007);

            Assert.Equal(0, wF.TotIva, 2);
            Assert.Equal(10.26, wF.TotBrom, 2);
            Assert.Equal(362, wF.TotalAPagar, 2);
            Assert.Equal(10.26, wT.TotAdic, 2);
            Assert.Equal(362, wT.TotalAPagar, 2);
        }

        /// <summary>
        /// FN 1008 (ImpuNuevo, both taxes included, relation 2): 7 less 22% VAT is 5.74, less 10%
        /// additional tax 5.22; VAT 1.15, additional tax 10% of 6.37 = 0.64. 7 - 1.15 - 0.64 = 5.21
        /// differs from 5.22, so the bases are set again: the additional tax's is 5.22 + 1.15.
        /// </summary>
        [Fact]
        public void RebuildsTheAdditionalTaxBaseWithTheVatOnce()
        {
            FacturaContract wF = this.Factura("FN", 1008);
            TransaccionContract wT = this.Transaccion("FN", 1008);

            // Tuples compare exactly, so the amounts are rounded to two decimals first.
            Assert.Equal((5.22, 1.15, 0.64), (Math.Round(wF.SumaNetoSIV, 2), Math.Round(wF.TotIva, 2), Math.Round(wF.TotBrom, 2)));
            // 6.37 = 5.22 + 1.15: the additional-tax base rebuilt with the VAT.
            Assert.Equal(6.37, wF.SumaNetBrom1, 2);
            Assert.Equal(6.37, wT.SumaNetAdicionales[1].SumaNetoAdicional, 2);
        }

        /// <summary>
        /// Each calculation reads the invoice parameters of its own instance: after the pesos step
        /// becomes 0.01, a new calculation no longer rounds FC 1001 to 428.
        /// </summary>
        [Fact]
        public void EachCalculationReadsTheParametersAsTheyAreNow()
        {
            Assert.Equal(428, this.Factura("FC", 1001).TotalAPagar, 2);
            // paramfac is shared by every test of the class. The finally block puts the pesos step
            // back to 1 so the tests expecting 428 still pass in any order.
            this.mBD.Ejecutar("UPDATE paramfac SET redto1 = 0.01");
            try
            {
                Assert.Equal(427.69, this.Factura("FC", 1001).TotalAPagar, 2);
            }
            finally
            {
                this.mBD.Ejecutar("UPDATE paramfac SET redto1 = 1");
            }
        }
    }
}
