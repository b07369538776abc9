/*
 * Tests paging of the deposits entity: rows come back sorted by key, a page can resume after a
 * given key, codes the calling user is denied are skipped, and filters and column lists narrow the
 * result. It also tests paging by page number and that names which are not columns of the entity
 * are rejected. The shared BaseDatos fixture is seeded once with five deposits and one denied
 * code. The constructor builds the paging entity that every test passes back to Paginacion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PSIGContracts;
using Xunit;

namespace DotNet.Tests
{
    public class PaginacionTests : IClassFixture<BaseDatos>
    {
        private readonly BaseDatos mBD;
        private readonly Paginacion mPaginacion = new Paginacion();
        private readonly PagingEntity mDepositos;

        public PaginacionTests(BaseDatos pBD)
        {
            this.mBD = pBD;
            // xUnit builds a new instance of the class for each test over the same fixture, so the
            // seed rows are added only while the table is still empty.
            if (Convert.ToInt64(pBD.Escalar("SELECT count(*) FROM parstk_dep")) == 0)
            {
                // The codes are inserted out of order, so the D1,D2 first page below shows that
                // the order comes from the paging, not from insertion.
                pBD.Ejecutar("INSERT INTO parstk_dep VALUES ('D4', 'Norte'), ('D1', 'Central'), ('D3', 'Sur'), ('D5', 'Este'), ('D2', 'Oeste')");
                pBD.Ejecutar("INSERT INTO usuarios VALUES ('ana', 'x')");
                // This denial is what makes D3 drop out of the pages asked for as that user.
                pBD.Ejecutar("INSERT INTO usuario_denegados VALUES ('ana', 'depositos', 'Consulta', 'D3')");
            }
            this.mDepositos = this.mPaginacion.GetPagingEntity(EntidadPaginar.depositos, pBD.Conexion, pBD.ConnectionString, pBD.Nombre, false);
        }

        private static string Codigos(PagingResult pResultado)
        {
            // Joins each record's codigo value with commas, so an empty page gives "". First
            // throws if a record has no codigo field.
            return string.Join(",", pResultado.Registros.Select(r => r.First(f => f.Nombre == "codigo").Valor));
        }

        private static List<DbField> Desde(string pCodigo)
        {
            // Builds a one-field key to page after; the tests expect this upper-case name to match
            // the lower-case key column.
            return new List<DbField> { new DbField { Nombre = "CODIGO", Valor = pCodigo } };
        }

        [Fact]
        public void TheEntityNamesItsTableKeysAndColumns()
        {
            Assert.Equal("parstk_dep", this.mDepositos.Tabla);
            Assert.Equal(new[] { "codigo" }, this.mDepositos.Claves);
            Assert.Equal(new[] { "codigo", "nombre" }, this.mDepositos.Campos);
            // An entity kind with no paging definition is expected to throw a plain Exception.
            Assert.Throws<Exception>(() => this.mPaginacion.GetPagingEntity(EntidadPaginar.ejercicio, this.mBD.Conexion, this.mBD.ConnectionString, this.mBD.Nombre, false));
        }

        [Fact]
        public void PagesAfterTheGivenKeyPassingOverWhatTheUserMayNotSee()
        {
            // With no key and no user, this is the first page of two with no permission filtering.
            // Index 1 of the record is nombre, following the Campos order.
            PagingResult wPrimera = this.mPaginacion.PaginacionEntidad(this.mDepositos, null, 2, null, null, this.mBD.Conexion, null, this.mBD.ConnectionString);
            Assert.Equal("D1,D2", Codigos(wPrimera));
            Assert.Equal("Central", wPrimera.Registros[0][1].Valor);

            Assert.Equal("D3,D4", Codigos(this.mPaginacion.PaginacionEntidad(this.mDepositos, Desde("D2"), 2, null, null, this.mBD.Conexion, null, this.mBD.ConnectionString)));
            DatosLlamada wAna = new DatosLlamada { Usuario = "ana" };
            // For that user D3 is skipped, so after D2 the page is D4,D5 rather than D3,D4.
            Assert.Equal("D4,D5", Codigos(this.mPaginacion.PaginacionEntidad(this.mDepositos, Desde("D2"), 2, null, null, this.mBD.Conexion, wAna, this.mBD.ConnectionString)));
            // Paging past the last key gives an empty page, not an error.
            Assert.Equal("", Codigos(this.mPaginacion.PaginacionEntidad(this.mDepositos, Desde("D5"), 2, null, null, this.mBD.Conexion, wAna, this.mBD.ConnectionString)));

            // The filter name differs in case from the column. The column list cuts each record
            // down to codigo alone.
            PagingResult wFiltrada = this.mPaginacion.PaginacionEntidad(this.mDepositos, null, 5, new List<string> { "codigo" }, new List<DbField> { new DbField { Nombre = "Nombre", Valor = "Sur" } }, this.mBD.Conexion, null, this.mBD.ConnectionString);
            Assert.Equal("codigo", Assert.Single(Assert.Single(wFiltrada.Registros)).Nombre);
            Assert.Equal("D3", Codigos(wFiltrada));
        }

        [Fact]
        public void PagesByNumber()
        {
            // Page 2 of size 2 holds the third and fourth codes. Only nombre is asked for, yet
            // Codigos still finds codigo, so the key column comes back with the page.
            Assert.Equal("D3,D4", Codigos(this.mPaginacion.PaginacionEntidadPagina(this.mDepositos, 2, 2, new List<string> { "nombre" }, null, this.mBD.Conexion, this.mBD.ConnectionString)));
            // Page 3 of size 2 holds only the fifth code: a short last page.
            Assert.Equal("D5", Codigos(this.mPaginacion.PaginacionEntidadPagina(this.mDepositos, 3, 2, null, null, this.mBD.Conexion, this.mBD.ConnectionString)));
        }

        [Fact]
        public void OnlyTheEntitysColumnsAreTaken()
        {
            // A filter name that carries SQL text is not a column of the entity, so the call is
            // expected to throw.
            List<DbField> wFiltro = new List<DbField> { new DbField { Nombre = "nombre = nombre OR 1", Valor = "1" } };
            Assert.Throws<Exception>(() => this.mPaginacion.PaginacionEntidad(this.mDepositos, null, 5, null, wFiltro, this.mBD.Conexion, null, this.mBD.ConnectionString));
            // A requested column outside Campos is refused the same way.
            Assert.Throws<Exception>(() => this.mPaginacion.PaginacionEntidadPagina(this.mDepositos, 1, 5, new List<string> { "otra" }, null, this.mBD.Conexion, this.mBD.ConnectionString));
        }
    }
}
