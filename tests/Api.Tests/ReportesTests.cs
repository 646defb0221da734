/*
 * Builds fixed capture data for one branch and reads it back through the report routes, checking
 * rows, statuses and totals for today and for an empty past day. xUnit builds the test class again
 * for every test, so the constructor makes fresh branches, users and captures each time while the
 * Cliente instance is shared. All folios share one unique prefix, which Folios strips so that rows
 * compare by their suffix.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Api.Tests
{
    /// <summary>
    /// One branch whose capturista sold a capture for 500, was refused one for 300 and has one
    /// pending; a capturista of another branch sold one for 900 the same day.
    /// </summary>
    public class ReportesTests : IClassFixture<Cliente>
    {
        private readonly Cliente api;
        private readonly int sucursal, capturista, otroCapturista;
        private readonly string folio = Cliente.Unico("R");

        public ReportesTests(Cliente api)
        {
            this.api = api;
            sucursal = api.CreaSucursal(Cliente.Unico("Sucursal "));
            capturista = api.CreaUsuario(Cliente.Unico("u"), sucursal);
            otroCapturista = api.CreaUsuario(Cliente.Unico("u"), api.CreaSucursal(Cliente.Unico("Sucursal ")));
            api.Trabaja(api.CreaCaptura(folio + "venta", 500), capturista, 2);
            api.Trabaja(api.CreaCaptura(folio + "rechazo", 300), capturista, 3);
            // Only assigned and never given a status, so it stays pending.
            api.Ok("Captura/ActualizaRolCaptura", new { IdCaptura = api.CreaCaptura(folio + "pendiente", 700), Capturista = capturista });
            api.Trabaja(api.CreaCaptura(folio + "otra", 900), otroCapturista, 2);
        }

        /// <summary>
        /// Without a day the range is just today; Capturista 0 and Tipo 0 are sent unless given,
        /// and only the value under clave is returned.
        /// </summary>
        private JToken Reporte(string ruta, string clave, string dia = null, int tipo = 0, int porCapturista = 0) =>
            api.Ok("Reportes/" + ruta, new
            {
                FechaInicio = dia ?? Cliente.Hoy, FechaFin = dia ?? Cliente.Hoy, IdSucursales = sucursal,
                Capturista = porCapturista, Tipo = tipo
            })[clave];

        private string[] Folios(JToken filas) => filas.Select(f => f.Value<string>("Folio").Substring(folio.Length)).ToArray();

        [Fact]
        public void CaptureReportsKeepTheBranchTheRangeAndTheWork()
        {
            var general = Reporte("ReporteCapturaDratarel", "Data");
            Assert.Equal(new[] { "venta", "rechazo", "pendiente" }, Folios(general));
            Assert.Equal(new[] { "Venta", "No interesado", "Pendiente" }, general.Select(f => f.Value<string>("Estatus")));
            Assert.All(general, f => Assert.StartsWith("Nombre ", f.Value<string>("NombreCapturista")));
            Assert.Equal("", general[0].Value<string>("Token"));

            Assert.Equal(new[] { "venta", "rechazo" }, Folios(Reporte("ReporteDiario", "Data")));
            // The capturista filter finds the other branch's sale even though IdSucursales is
            // still this branch.
            Assert.Equal(new[] { "otra" }, Folios(Reporte("ReporteCaptura", "Data", porCapturista: otroCapturista)));
            // All three of this capturista's captures, pending included, whereas ReporteDiario
            // leaves the pending one out.
            Assert.Equal(3, Reporte("ReporteCaptura", "Data", porCapturista: capturista).Count());

            Assert.Empty(Reporte("ReporteCapturaDratarel", "Data", "2020-01-15"));
            Assert.Empty(Reporte("ReporteDiario", "Data", "2020-01-15"));
        }

        [Fact]
        public void SalesFiguresFollowFromTheBranchsCaptures()
        {
            var ventas = Reporte("ReporteVentas", "Ventas");
            Assert.Equal(new[] { 2, 3, 1 }, ventas.Select(v => v.Value<int>("IdEstatus")));
            Assert.All(ventas, v => Assert.StartsWith(Cliente.Hoy, v.Value<string>("FechaCapturista")));

            // One status-2 capture out of the branch's three is 33.33 as a percentage; the other
            // branch's sale does not count.
            Assert.Equal(33.33, Reporte("ObtieneVentas", "Ventas", tipo: 2).Value<double>("Promedio"));
            // Only the 500 sale counts: the refused 300, the pending 700 and the other branch's
            // 900 are left out.
            Assert.Equal(500, Reporte("ObtieneIngreso", "Promedio").Value<double>("Promedio"));

            Assert.Empty(Reporte("ReporteVentas", "Ventas", "2020-01-15"));
            // A day with no captures gives zeros, not an error.
            Assert.Equal(0, Reporte("ObtieneVentas", "Ventas", "2020-01-15", 2).Value<double>("Promedio"));
            Assert.Equal(0, Reporte("ObtieneIngreso", "Promedio", "2020-01-15").Value<double>("Promedio"));
        }
    }
}
