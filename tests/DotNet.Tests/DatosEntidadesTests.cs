/*
 * Runs DatosEntidades against a PostgreSQL fixture database and checks entity metadata,
 * single-attribute lookups, per-user refusals, fiscal-year and due-date calculations, contact and
 * code searches, article and price queries and small catalogues. Every test shares one BaseDatos
 * through IClassFixture, so the connection, the database name used as company and the loaded rows
 * are common to all of them. xUnit builds the class anew for each test, so the constructor loads
 * DatosEntidades.sql before every test. Each call pairs the fixture's connection with a
 * DatosLlamada naming the calling user, and every expected value follows from the rows that script
 * provides.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALDataObject;
using PSIGContracts;
using PSIGContractsNull;
using Utils;
using Xunit;

namespace DotNet.Tests
{
    /// <summary>
    /// The BaseDatos instance is shared by every test here, while each test gets its own instance
    /// of this class and so its own DatosEntidades.
    /// </summary>
    public class DatosEntidadesTests : IClassFixture<BaseDatos>
    {
        /// <summary>
        /// Shared fixture supplying Conexion, the database Nombre and the script and SQL helpers.
        /// </summary>
        private readonly BaseDatos mBD;
        /// <summary>
        /// Built for PostgreSQL to match the fixture's engine.
        /// </summary>
        private readonly DatosEntidades mDatos = new DatosEntidades(TipoBD.PostgreSQL);
        /// <summary>
        /// Default caller for most lookups; tests that need a caller with other rights build one
        /// through Llamada.
        /// </summary>
        private readonly DatosLlamada mAna;

        public DatosEntidadesTests(BaseDatos pBD)
        {
            this.mBD = pBD;
            // Runs before each test, because xUnit constructs the class per test; the expectations
            // below depend on the rows this script inserts.
            pBD.Cargar("DatosEntidades.sql");
            this.mAna = this.Llamada("ana");
        }

        private DatosLlamada Llamada(string pUsuario)
        {
            // The company is the fixture database's own name, the same database Conexion reaches.
            return new DatosLlamada { Usuario = pUsuario, Empresa = this.mBD.Nombre };
        }

        [Fact]
        public void ListsTheFiltersAndAttributesOfAnEntity()
        {
            // Assert.Equal compares sequences element by element, so the filter names must come
            // back in exactly this order.
            Assert.Equal(new[] { "rubro", "nombre", "moneda", "apertura" }, this.mDatos.GetFiltrosEntidad(EntidadPaginar.rubros));

            // The trailing bool is passed as false throughout this class.
            List<string> wCodigos = this.mDatos.GetDatosObtener(EntidadPaginar.codigos, this.mBD.Conexion, this.mBD.Nombre, false);
            Assert.Contains("truc", wCodigos);
            // Skip after IndexOf keeps only the entries that follow objeto, so the code list must
            // end with exactly these three titles in this order; if objeto were missing, IndexOf
            // would give -1, Skip(0) would keep the whole list and the assertion would fail.
            Assert.Equal(new[] { "Atributo Codificable 1 Zona", "Atributo Codificable 3 Rubro", "Vínculo Adicional 1 Cobrador" }, wCodigos.Skip(wCodigos.IndexOf("objeto") + 1));
            List<string> wArticulos = this.mDatos.GetDatosObtener(EntidadPaginar.articulos, this.mBD.Conexion, this.mBD.Nombre, false);
            // Count - 2 keeps the last two entries, so the article list must end with one coded
            // attribute followed by one link.
            Assert.Equal(new[] { "Atributo Codificable 1 Material", "Vínculo Adicional 1 Proveedor" }, wArticulos.Skip(wArticulos.Count - 2));

            Assert.Equal(EntidadPaginar.familias, this.mDatos.GetEntidadPaginarFromString("familias"));
            // An unknown name is expected to come back as codigos instead of throwing.
            Assert.Equal(EntidadPaginar.codigos, this.mDatos.GetEntidadPaginarFromString("desconocida"));
        }

        [Fact]
        public void GivesOneAttributeOfOneRecord()
        {
            ConnectionUtils.ConnectionClass c = this.mBD.Conexion;
            // Each Dato* call takes a record key, an attribute name, the connection and the
            // caller, and returns a ResponseDatoEntidad whose ResponseValue is text.
            Assert.Equal("Mayorista", this.mDatos.DatoLisPre("L1", "nombre", c, this.mAna).ResponseValue);
            // For price lists an unknown attribute throws, with the field named in the message.
            // Codes and articles instead answer null, as
            // AnAttributeTheEntityDoesNotHaveGivesNoValue shows.
            Assert.Equal("No existe el campo zona.", Assert.Throws<Exception>(() => this.mDatos.DatoLisPre("L1", "zona", c, this.mAna)).Message);
            ResponseDatoEntidad wRubro = this.mDatos.DatoRubro("1101", "Nombre", c, this.mAna);
            // ResponseType carries the .NET type name of the value.
            Assert.Equal(("Caja", "String"), (wRubro.ResponseValue, wRubro.ResponseType));
            ResponseDatoEntidad wAuxiliar = this.mDatos.DatoRubro("1101", "cuentaauxiliar", c, this.mAna), wApertura = this.mDatos.DatoRubro("1102", "tieneapertura", c, this.mAna);
            // Both flag and code attributes report the type String.
            Assert.Equal(new[] { "CLI", "String", "S", "String" }, new[] { wAuxiliar.ResponseValue, wAuxiliar.ResponseType, wApertura.ResponseValue, wApertura.ResponseType });
            Assert.Equal("S", this.mDatos.DatoRubro("1101", "tienefechavalor", c, this.mAna).ResponseValue);
            // The view name is read through its own method, DatoRubroVista, not through DatoRubro.
            Assert.Equal("Vista gerencial", this.mDatos.DatoRubroVista("1101", "nombrevista", c, this.mAna).ResponseValue);
            // The formula comes back as stored, with the account codes joined by +.
            Assert.Equal("1101+1102", this.mDatos.DatoBase("ACT", "formula", c, this.mAna).ResponseValue);
            Assert.Equal("Ferreteria", this.mDatos.DatoFamilia("01", "nombre", c, this.mAna).ResponseValue);
            Assert.Equal("Factura contado", this.mDatos.DatoParamDoc("FAC", "descpd", c, this.mAna).ResponseValue);
            Assert.Equal("CL", this.mDatos.DatoCuentaAuxiliar("CLI", "abreviacion", c, this.mAna).ResponseValue);
            Assert.Equal("S", this.mDatos.DatoEstadistica("VTA", "tienemn", c, this.mAna).ResponseValue);
            // The same statistic answers S for one flag and N for another, so the flags are read
            // separately.
            Assert.Equal("N", this.mDatos.DatoEstadistica("VTA", "tienetr", c, this.mAna).ResponseValue);
            Assert.Equal("2225", this.mDatos.DatoMoneda("USD", "monBCU", c, this.mAna).ResponseValue);
            // Numeric columns are also returned as strings.
            Assert.Equal("2", this.mDatos.DatoMoneda("USD", "decimales", c, this.mAna).ResponseValue);
        }

        [Fact]
        public void GivesTheSpecialAttributesOfACode()
        {
            ConnectionUtils.ConnectionClass c = this.mBD.Conexion;
            // Titles from the code list that GetDatosObtener returns are accepted as attribute
            // names.
            Assert.Equal("COMERCIO", this.mDatos.DatoCodigo("C001", "Atributo Codificable 3 Rubro", c, this.mAna).ResponseValue);
            Assert.Equal("V01", this.mDatos.DatoCodigo("C001", "Vínculo Adicional 1 Cobrador", c, this.mAna).ResponseValue);
            // The attribute datos adicionales returns the code's free text.
            Assert.Equal("Cliente preferencial", this.mDatos.DatoCodigo("C001", "datos adicionales", c, this.mAna).ResponseValue);
            ResponseDatoEntidad wNacimiento = this.mDatos.DatoCodigo("C001", "fechanac", c, this.mAna);
            // Dates come back formatted as day/month/year, with the type DateTime.
            Assert.Equal(("17/05/1980", "DateTime"), (wNacimiento.ResponseValue, wNacimiento.ResponseType));
            // 10 + 90% of 5 + 85.5% of 10
            Assert.Equal(23.05m, decimal.Parse(this.mDatos.DatoCodigo("C001", "dtoglobal", c, this.mAna).ResponseValue));
        }

        [Fact]
        public void GivesTheSpecialAttributesOfAnArticle()
        {
            // A binds the article, connection and caller, so each assertion only names the
            // attribute.
            Func<string, string> A = a => this.mDatos.DatoArticulo("A1", a, this.mBD.Conexion, this.mAna).ResponseValue;
            // Secondary units are addressed by ordinal: 1º reads the first secondary unit's name,
            // its conversion factor to the main unit and its decimals.
            Assert.Equal(new[] { "UN", "CJ", "100", "2" }, new[] { A("unidad principal"), A("1º unidad secundaria"), A("1º factor de conversion"), A("1º cantidad de decimales") });
            // familiaCompleta is the three codes concatenated: 01 + 02 + 003 gives 0102003,
            // matching the lengths 2, 2 and 3 that ObtenerLargoFamiliaGrupoSubGrupo reports.
            Assert.Equal(new[] { "01", "02", "003", "0102003" }, new[] { A("familia"), A("grupo"), A("subgrupo"), A("familiaCompleta") });
            // ctrlstock is expected as a readable description rather than a code.
            Assert.Equal(new[] { "L1", "Exige, no continua", "31/12/2030" }, new[] { A("agrupar"), A("ctrlstock"), A("fechavto") });
            // porc1 and porc2 return the names of the tax percentages, not their rates.
            Assert.Equal(new[] { "I.V.A.", "IMESI" }, new[] { A("porc1"), A("porc2") });
            // An article's coded attributes and links are read by the titles that GetDatosObtener
            // lists for articles.
            Assert.Equal(new[] { "ACERO", "PROV1", "Acero inoxidable" }, new[] { A("Atributo Codificable 1 Material"), A("Vínculo Adicional 1 Proveedor"), A("datos adicionales") });
        }

        [Fact]
        public void RefusesARecordTheUserMayNotSee()
        {
            ConnectionUtils.ConnectionClass c = this.mBD.Conexion;
            // The same lookup succeeds for one record and throws PermisoException for the next
            // under the same caller, so the refusal is per record and per user.
            Assert.Equal("Juan Perez", this.mDatos.DatoCodigo("C001", "nombre", c, this.Llamada("luis")).ResponseValue);
            Assert.Throws<PermisoException>(() => this.mDatos.DatoCodigo("C002", "nombre", c, this.Llamada("luis")));
            // The default user reads the record the other user is refused.
            Assert.Equal("Ana Gomez", this.mDatos.DatoCodigo("C002", "nombre", c, this.mAna).ResponseValue);
            // A user with no rights is refused even a currency lookup.
            Assert.Throws<PermisoException>(() => this.mDatos.DatoMoneda("USD", "nombre", c, this.Llamada("nadie")));
        }

        [Fact]
        public void AnAttributeTheEntityDoesNotHaveGivesNoValue()
        {
            ConnectionUtils.ConnectionClass c = this.mBD.Conexion;
            // Codes and articles answer an unknown attribute with a null ResponseValue instead of
            // throwing.
            Assert.Null(this.mDatos.DatoCodigo("C001", "color", c, this.mAna).ResponseValue);
            Assert.Null(this.mDatos.DatoArticulo("A1", "color", c, this.mAna).ResponseValue);
            // DatoEmpresa takes no caller, only the company name and a bool, and throws on an
            // unknown field.
            Exception wEx = Assert.Throws<Exception>(() => this.mDatos.DatoEmpresa("color", c, this.mBD.Nombre, false));
            Assert.Equal("No existe el campo color.", wEx.Message);
        }

        [Fact]
        public void GivesCompanyParameterAndFiscalYearAttributes()
        {
            ConnectionUtils.ConnectionClass c = this.mBD.Conexion;
            Assert.Equal("Ferreteria Central SA", this.mDatos.DatoEmpresa("nombre", c, this.mBD.Nombre, false).ResponseValue);
            // The expected version value is the database engine's name.
            Assert.Equal("PostgreSQL", this.mDatos.DatoEmpresa("version", c, this.mBD.Nombre, false).ResponseValue);
            Assert.Equal("30/06/2024", this.mDatos.DatoEmpresa("fechaultimaactualizacion", c, this.mBD.Nombre, false).ResponseValue);
            // The system parameter monesis is expected to hold a currency code.
            Assert.Equal("UYU", this.mDatos.DatoParamSistema("monesis", c, this.mBD.Nombre, false).ResponseValue);
            // Fiscal years start on July 1st.
            Assert.Equal("01/07/2023", this.mDatos.DatoEjercicio(new DateTime(2024, 3, 15), 0, "comienzo", c).ResponseValue);
            // Offset 0 picks the fiscal year containing the date, so a mid-March date ends its
            // year with the following June.
            Assert.Equal("30/06/2024", this.mDatos.DatoEjercicio(new DateTime(2024, 3, 15), 0, "fin", c).ResponseValue);
            // A negative offset steps back in whole fiscal years: -1 from the same March date
            // starts one year earlier.
            Assert.Equal("01/07/2022", this.mDatos.DatoEjercicio(new DateTime(2024, 3, 15), -1, "comienzo", c).ResponseValue);
            // An August date already belongs to the year that began that same July.
            Assert.Equal("01/07/2024", this.mDatos.DatoEjercicio(new DateTime(2024, 8, 1), 0, "comienzo", c).ResponseValue);
        }

        [Fact]
        public void CountsTheDueDatesOfACodeInARange()
        {
            DateTime wDesde = new DateTime(2024, 3, 1), wHasta = new DateTime(2024, 4, 30);
            // Counts the due dates of account 1101 for one code inside a two-month window: two for
            // FAC with the MN selector.
            Assert.Equal(2, this.mDatos.Vencimientos("1101", "C001", "FAC", "MN", wDesde, wHasta, this.mBD.Conexion));
            // An empty document type widens the count to every type, which adds one more due date
            // than FAC alone.
            Assert.Equal(3, this.mDatos.Vencimientos("1101", "C001", "", "MN", wDesde, wHasta, this.mBD.Conexion));
            // The ME selector counts one due date for the same type and window.
            Assert.Equal(1, this.mDatos.Vencimientos("1101", "C001", "FAC", "ME", wDesde, wHasta, this.mBD.Conexion));
            // A selector such as TR, other than MN or ME, throws.
            Assert.Throws<Exception>(() => this.mDatos.Vencimientos("1101", "C001", "FAC", "TR", wDesde, wHasta, this.mBD.Conexion));
        }

        [Fact]
        public void FindsContactsByCompanyAndCategory()
        {
            ConnectionUtils.ConnectionClass c = this.mBD.Conexion;
            // Categories combine with +: asking for both categories of company E1 gives K2 before
            // K1, and that order is part of the expectation.
            Assert.Equal(new[] { "K2", "K1" }, this.mDatos.GetContactos_Empresa("E1", "VEN+COB", "", c).Select(e => e.Contacto));
            // Companies combine with + too, and each contact comes back with its company.
            Assert.Equal(new[] { "E1 K1", "E2 K3" }, this.mDatos.GetContactos_Empresa("E1+E2", "VEN", "", c).Select(e => e.Empresa + " " + e.Contacto));
            // The third argument names one contact; K2 is not in VEN, so the result is empty
            // rather than an error.
            Assert.Empty(this.mDatos.GetContactos_Empresa("E1", "VEN", "K2", c));
            // An empty category throws even when a contact is named.
            Assert.Throws<Exception>(() => this.mDatos.GetContactos_Empresa("E1", "", "K1", c));

            // The category comes first and the company is optional: an empty company lists every
            // company with that category.
            Assert.Equal(new[] { "E1", "E2" }, this.mDatos.GetContactos_Categoria("VEN", "", c).Select(e => e.Empresa));
            Assert.Equal("E2", Assert.Single(this.mDatos.GetContactos_Categoria("VEN", "E2", c)).Empresa);
            // Here too an empty category throws.
            Assert.Throws<Exception>(() => this.mDatos.GetContactos_Categoria("", "E1", c));

            // GetContacto returns one full contact by company and contact code.
            ContactoCompleto wContacto = this.mDatos.GetContacto("E1", "K2", c);
            Assert.Equal(("Pedro", "COB", "pedro@e1.uy"), (wContacto.Nombre, wContacto.Categoria, wContacto.Email));
        }

        [Fact]
        public void FindsCodesWithAProjection()
        {
            ConnectionUtils.ConnectionClass c = this.mBD.Conexion;
            // An empty filter with an empty projection returns every code in code order, with all
            // fields filled.
            List<DatoCodigo> wTodos = this.mDatos.GetCodigos(new DatoCodigo(), new DatoCodigoProyeccion(), c);
            Assert.Equal(new[] { "C001", "C002", "C003" }, wTodos.Select(d => d.Codigo));
            // Atributos lists the coded attribute values in attribute order, and Vinculos lists
            // the link values.
            Assert.Equal(new[] { "NORTE", "COMERCIO" }, wTodos[0].Atributos);
            Assert.Equal(new[] { "V01" }, wTodos[0].Vinculos);
            Assert.Equal(("Cliente preferencial", 5000d), (wTodos[0].Texto, wTodos[0].MCredito));

            // A filter on RazonSoc with only Nombre projected fills Nombre alone; Codigo and the
            // Atributos list stay null.
            DatoCodigo wNombre = Assert.Single(this.mDatos.GetCodigos(new DatoCodigo { RazonSoc = "Perez SA" }, new DatoCodigoProyeccion { Nombre = true }, c));
            Assert.Equal(("Juan Perez", null, null), (wNombre.Nombre, wNombre.Codigo, wNombre.Atributos));

            // GetCodigosNull first narrows to group G1; adding MCredito = 800 to the filter then
            // leaves one of its two codes.
            Assert.Equal(new[] { "C001", "C003" }, this.mDatos.GetCodigosNull("G1", new DatoCodigoNull(), new DatoCodigoProyeccion(), c).Select(d => d.Codigo));
            Assert.Equal("C003", Assert.Single(this.mDatos.GetCodigosNull("G1", new DatoCodigoNull { MCredito = 800 }, new DatoCodigoProyeccion(), c)).Codigo);

            // Codes of auxiliary account CLI with only Codigo projected, so Nombre comes back
            // null.
            List<DatoCodigo> wCuenta = this.mDatos.GetCodigosFromCuentaAuxiliar("CLI", new DatoCodigoProyeccion { Codigo = true }, c);
            Assert.Equal(new[] { "C001", "C002" }, wCuenta.Select(d => d.Codigo));
            Assert.Null(wCuenta[0].Nombre);
            // The filtered variant returns DatoCodigoNull rows; even with a full projection,
            // Atributos is expected to be null here.
            DatoCodigoNull wFiltrado = Assert.Single(this.mDatos.GetCodigosFromCuentaAuxiliarFiltrado("CLI", new DatoCodigoNull { Nombre = "Ana Gomez" }, new DatoCodigoProyeccion(), c));
            Assert.Equal(("C002", "Gomez SRL", null), (wFiltrado.Codigo, wFiltrado.RazonSoc, wFiltrado.Atributos));
        }

        [Fact]
        public void FindsArticlesTheirUnitsAlternativesAndVarieties()
        {
            ConnectionUtils.ConnectionClass c = this.mBD.Conexion;
            // Filtering on Activo = S with only Unidades projected loads the unit list in order,
            // main unit first, while Texto stays null.
            List<DatoArticulo> wActivos = this.mDatos.GetArticulos(new DatoArticulo { Activo = "S" }, new DatoArticuloProyeccion { Unidades = true }, c);
            Assert.Equal(new[] { "A1", "A2" }, wActivos.Select(a => a.Articulo));
            Assert.Equal(new[] { "UN", "CJ" }, wActivos[0].Unidades.Select(u => u.Unidad));
            Assert.Null(wActivos[0].Texto);

            // The Null variant takes its own projection type and a trailing bool; projecting Texto
            // still fills family, group and subgroup.
            DatoArticuloNull wNull = Assert.Single(this.mDatos.GetArticulosNull(new DatoArticuloNull { Articulo = "A1" }, new DatoArticuloNullProyeccion { Texto = true }, c, false));
            Assert.Equal(("01", "02", "003", "Acero inoxidable"), (wNull.Familia, wNull.Grupo, wNull.SubGrupo, wNull.Texto));

            // Element 1 follows the main unit; its factor 100 and 2 decimals match what
            // DatoArticulo's 1º attributes return.
            DatoArticuloUnidades wCaja = this.mDatos.GetArticulosUnidades("A1", c)[1];
            Assert.Equal(("CJ", 2, 100d, 2), (wCaja.Unidad, (int)wCaja.Numero, wCaja.Factor, (int)wCaja.Decimales));

            DatoArticuloAlternativo wAlternativo = Assert.Single(this.mDatos.GetArticuloAlternativo("A1", c));
            Assert.Equal(("A2", "Tuerca"), (wAlternativo.Alternativo, wAlternativo.Nombre));

            // An empty DatoTipoVariedad filter returns both variety types, and TipoVar narrows
            // them to one.
            Assert.Equal(2, this.mDatos.GetTipoVariedad(new DatoTipoVariedad(), c).Count);
            Assert.Equal("Color", Assert.Single(this.mDatos.GetTipoVariedad(new DatoTipoVariedad { TipoVar = "TV2" }, c)).Nombre);
        }

        [Fact]
        public void GivesTheCurrentAndPreviousPricesOfArticles()
        {
            ConnectionUtils.ConnectionClass c = this.mBD.Conexion;
            // With the filter on list L1 each article brings its current price; formatting with
            // the invariant culture keeps the decimal point independent of the machine's culture.
            List<DatoArticuloPrecio> wPrecios = this.mDatos.GetArticulosPrecio(new DatoArticuloPrecio { Lista = "L1" }, c, false);
            Assert.Equal(new[] { "A1 12.5", "A2 3" }, wPrecios.Select(p => p.Articulo + " " + p.Precio.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            Assert.Equal(new DateTime(2024, 3, 1), wPrecios[0].Fecha);
            // 12.5 is exact as a binary float, so filtering on it finds A1 with no rounding
            // mismatch.
            Assert.Equal("A1", Assert.Single(this.mDatos.GetArticulosPrecio(new DatoArticuloPrecio { Precio = 12.5f }, c, false)).Articulo);

            // The _PrecioAnt variant pairs the current price with the price before it and that
            // older price's date.
            DatoArticuloPrecioActualAnterior wA1 = Assert.Single(this.mDatos.GetArticulosPrecio_PrecioAnt(new DatoArticuloPrecioActualAnterior { Articulo = "A1" }, c, false));
            Assert.Equal((12.5m, 11m, new DateTime(2024, 1, 1)), (wA1.Precio.Value, wA1.PrecioAnt.Value, wA1.FechaAnt.Value));
            // When filtering by date, the second row has no earlier price, so PrecioAnt is null.
            Assert.Null(this.mDatos.GetArticulosPrecio_PrecioAnt(new DatoArticuloPrecioActualAnterior { Fecha = new DateTime(2024, 3, 1) }, c, false)[1].PrecioAnt);
        }

        [Fact]
        public void FindsFamiliesAndTheLengthsOfTheirCodes()
        {
            ConnectionUtils.ConnectionClass c = this.mBD.Conexion;
            // An empty filter returns both families in code order.
            Assert.Equal(new[] { "01", "02" }, this.mDatos.GetFamilas(new DatoFamilia(), new DatoFamiliaProyeccion(), c).Select(f => f.Familia));
            // Filtering by unit CJ with only Nombre projected leaves Familia null.
            DatoFamilia wBazar = Assert.Single(this.mDatos.GetFamilas(new DatoFamilia { Unidad = "CJ" }, new DatoFamiliaProyeccion { Nombre = true }, c));
            Assert.Equal(("Bazar", null), (wBazar.Nombre, wBazar.Familia));
            // Digit counts of family, group and subgroup, 2, 2 and 3, which together split a full
            // code such as 0102003.
            FamiliaGrupoSubGrupo wLargos = this.mDatos.ObtenerLargoFamiliaGrupoSubGrupo(c, false);
            Assert.Equal((2, 2, 3), (wLargos.Familia, wLargos.Grupo, wLargos.SubGrupo));
        }

        [Fact]
        public void FindsOtherCatalogues()
        {
            ConnectionUtils.ConnectionClass c = this.mBD.Conexion;
            Assert.Equal("30 dias", Assert.Single(this.mDatos.GetFormaPago(new FormaDePago { FormaPago = "30D" }, c)).Nombre);
            // With only Hasta projected, the time ranges come back in the order shown and Nombre
            // stays null.
            List<DatoHorario> wHorarios = this.mDatos.GetHorarios(new DatoHorario(), new DatoHorarioProyeccion { Hasta = true }, c);
            Assert.Equal(new[] { "18:00", "13:00" }, wHorarios.Select(h => h.Hasta));
            Assert.Null(wHorarios[0].Nombre);
            // Scale E1 has two steps, 0% and then 5%.
            Assert.Equal(new[] { 0d, 5d }, this.mDatos.GetEscalDtn(new DatoEscalDtRequest { Escala = "E1" }, c).Select(e => e.Porcentaje));

            // The bool changes the result for the same day: false returns one rate, true returns
            // none, and true on the next day returns that day's rate.
            Assert.Equal(39.5, Assert.Single(this.mDatos.GetTipoCambio("USD", new DateTime(2024, 3, 4), false, c)).TipoCambio);
            Assert.Empty(this.mDatos.GetTipoCambio("USD", new DateTime(2024, 3, 4), true, c));
            Assert.Equal(40.1, Assert.Single(this.mDatos.GetTipoCambio("USD", new DateTime(2024, 3, 5), true, c)).TipoCambio);
            // With a null date, the single rate is dated on the day the true call above found.
            Assert.Equal(new DateTime(2024, 3, 5), Assert.Single(this.mDatos.GetTipoCambio("USD", null, false, c)).Fecha);

            // Filtering accounts by currency leaves one account.
            Assert.Equal("Bancos", Assert.Single(this.mDatos.GetRubros(new DatoRubro { Moneda = "USD" }, c)).Nombre);
            Assert.Equal("ana@empresa.uy", Assert.Single(this.mDatos.GetDatoUsuario(new DatoUsuario { Usuario = "ana" }, c)).Email);
        }
    }
}
