/*
 * Checks ListaDePrecio lookups against ListaDePrecio.sql: list prices by date, by currency or as
 * stored, their date, unit and currency, supplier prices, unit factors and average prices. All
 * calls share one caller and the fixture's connection. Overloads differ by a date, a target
 * currency or a bool, and the bool set to true returns the previous price instead of the current
 * one, as each 10 versus 8 pair shows. The refusal test expects PermisoException messages to name
 * the refused article or list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DALDataObject;
using PSIGContracts;
using Utils;
using Xunit;

namespace DotNet.Tests
{
    /// <summary>
    /// Prices against the rows of ListaDePrecio.sql: A1 is 10 USD in L1 from 2024-03-10 (8 before,
    /// from 2024-02-01), A2 is 400 UYU; today's rates are USD 40 and EUR 44 UYU.
    /// </summary>
    public class ListaDePrecioTests : IClassFixture<BaseDatos>
    {
        private readonly BaseDatos mBD;
        /// <summary>
        /// A single caller for every call; the refusals below depend on what this user may see.
        /// </summary>
        private readonly DatosLlamada mLlamada = new DatosLlamada { Usuario = "ana", Empresa = "E1" };
        private readonly ListaDePrecio mLista = new ListaDePrecio(TipoBD.PostgreSQL);

        public ListaDePrecioTests(BaseDatos pBD)
        {
            this.mBD = pBD;
            pBD.Cargar("ListaDePrecio.sql");
        }

        [Fact]
        public void PriceAtADateTheCurrentOneFromItsDate()
        {
            Assert.Equal(10, this.mLista.GetPrecioListaArticulo("A1", "L1", new DateTime(2024, 3, 15), this.mBD.Conexion, this.mLlamada));
            // Before the newer price takes effect, the earlier price of 8 still applies.
            Assert.Equal(8, this.mLista.GetPrecioListaArticulo("A1", "L1", new DateTime(2024, 3, 5), this.mBD.Conexion, this.mLlamada));
        }

        [Fact]
        public void PriceInACurrencyThroughTheExchangeRates()
        {
            Assert.Equal(10, this.mLista.GetPrecioListaArticulo("A1", "L1", "USD", false, this.mBD.Conexion, this.mLlamada));
            // The previous price is returned unconverted, since it is already in USD.
            Assert.Equal(8, this.mLista.GetPrecioListaArticulo("A1", "L1", "USD", true, this.mBD.Conexion, this.mLlamada));
            // 10 USD x 40 into the system currency, then out of it / 44.
            Assert.Equal(400, this.mLista.GetPrecioListaArticulo("A1", "L1", "UYU", false, this.mBD.Conexion, this.mLlamada));
            // 400 / 44 = 9.0909..., which never ends, so the comparison is to 6 decimal places.
            Assert.Equal(400.0 / 44, this.mLista.GetPrecioListaArticulo("A1", "L1", "EUR", false, this.mBD.Conexion, this.mLlamada), 6);
            // A2 is kept in UYU, and 400 / 40 gives 10 USD.
            Assert.Equal(10, this.mLista.GetPrecioListaArticulo("A2", "L1", "USD", false, this.mBD.Conexion, this.mLlamada));
        }

        [Fact]
        public void PricesOfSeveralArticlesInSeveralCurrencies()
        {
            List<DatoArticuloPrecio> wPrecios = this.mLista.GetPrecioListaArticulo(new List<string> { "A1", "A2" }, "L1", new List<string> { "USD", "UYU" }, false, this.mBD.Conexion, this.mLlamada);

            Assert.Equal(4, wPrecios.Count);
            // Rows go article by article, with the currencies in the order asked: A1 USD, A1 UYU,
            // A2 USD, A2 UYU.
            Assert.Equal(new[] { 10f, 400f, 10f, 400f }, wPrecios.Select(p => p.Precio));
            Assert.Equal(new DateTime(2024, 3, 10), wPrecios[0].Fecha);
            // The last row is A2's and carries its own unit and the list code.
            Assert.Equal("CJ", wPrecios[3].Unidad);
            Assert.Equal("L1", wPrecios[3].Lista);
            // A2 has no previous price: its date is MinValue.
            wPrecios = this.mLista.GetPrecioListaArticulo(new List<string> { "A2" }, "L1", new List<string> { "UYU" }, true, this.mBD.Conexion, this.mLlamada);
            // Single also checks that exactly one row is returned.
            Assert.Equal(DateTime.MinValue, wPrecios.Single().Fecha);
        }

        [Fact]
        public void PriceAsTheListKeepsIt()
        {
            Assert.Equal(10, this.mLista.GetPrecioListaArticulo("A1", "L1", false, this.mBD.Conexion, this.mLlamada));
            Assert.Equal(8, this.mLista.GetPrecioListaArticulo("A1", "L1", true, this.mBD.Conexion, this.mLlamada));
        }

        [Fact]
        public void DateUnitAndCurrencyOfTheListPrice()
        {
            // Returns the date the current price took effect, the start of the 10 USD price.
            Assert.Equal(new DateTime(2024, 3, 10), this.mLista.GetFechaVigenciaListaArticulo("A1", "L1", this.mBD.Conexion, this.mLlamada));
            Assert.Equal("UN", this.mLista.GetUnidadListaArticulo("A1", "L1", this.mBD.Conexion, this.mLlamada));
            Assert.Equal("USD", this.mLista.GetListaPrecioArticuloMoneda("A1", "L1", this.mBD.Conexion, this.mLlamada));
        }

        [Fact]
        public void SupplierPriceWithItsDateAndUnit()
        {
            // The supplier price has its own date and unit, separate from the list's.
            Assert.Equal(7.5, this.mLista.GetPrecioArticuloProveedor("A1", "P1", "USD", this.mBD.Conexion, this.mLlamada));
            Assert.Equal(new DateTime(2024, 4, 1), this.mLista.GetFechaVigenciaArticuloProveedor("A1", "P1", this.mBD.Conexion, this.mLlamada));
            Assert.Equal("CJ", this.mLista.GetUnidadArticuloProveedor("A1", "P1", this.mBD.Conexion, this.mLlamada));
        }

        [Fact]
        public void UnitConversionFactor()
        {
            // The factor that converts box units to the main unit.
            Assert.Equal(12, this.mLista.GetFactorConversionUnidad("A1", "CJ", this.mBD.Conexion, this.mLlamada));
        }

        [Fact]
        public void AveragePricePlainAndDayWeighted()
        {
            DateTime wDesde = new DateTime(2024, 3, 1), wHasta = new DateTime(2024, 3, 20);
            // The plain average of the two prices in force within the window is (8 + 10) / 2 = 9.
            Assert.Equal(9, this.mLista.GetPromedioPrecios("No ponderado", "A1", "L1", "USD", wDesde, wHasta, this.mBD.Conexion, this.mLlamada));
            // March 1-9 at 8, March 10-20 at 10: (72 + 110) / 20.
            Assert.Equal(9.1, this.mLista.GetPromedioPrecios("ponderado", "A1", "L1", "USD", wDesde, wHasta, this.mBD.Conexion, this.mLlamada), 6);
            // An unknown method name such as mediana throws.
            Assert.Throws<Exception>(() => this.mLista.GetPromedioPrecios("mediana", "A1", "L1", "USD", wDesde, wHasta, this.mBD.Conexion, this.mLlamada));
        }

        [Fact]
        public void ARefusedArticleOrListIsAPermissionError()
        {
            // The message names the refused key, whether article or list.
            Assert.Contains("A9", Assert.Throws<PermisoException>(() => this.mLista.GetPrecioListaArticulo("A9", "L1", false, this.mBD.Conexion, this.mLlamada)).Message);
            Assert.Contains("L9", Assert.Throws<PermisoException>(() => this.mLista.GetPrecioListaArticulo("A1", "L9", new DateTime(2024, 3, 15), this.mBD.Conexion, this.mLlamada)).Message);
            Assert.Throws<PermisoException>(() => this.mLista.GetFactorConversionUnidad("A9", "CJ", this.mBD.Conexion, this.mLlamada));
            // The supplier's methods refuse only the article.
            Assert.Throws<PermisoException>(() => this.mLista.GetPrecioArticuloProveedor("A9", "P1", "USD", this.mBD.Conexion, this.mLlamada));
        }
    }
}
