/*
 * Exercises the capture endpoints through the shared Cliente fixture, which xUnit creates once for
 * the class and passes to each test. Each test builds its data under Cliente.Unico names, so its
 * rows can be told apart from any others in the database. It then checks them through the two
 * search endpoints.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Api.Tests
{
    public class CapturasTests : IClassFixture<Cliente>
    {
        private readonly Cliente api;

        public CapturasTests(Cliente api)
        {
            this.api = api;
        }

        /// <summary>
        /// Posts the three search filters and returns the Result array of the answer.
        /// </summary>
        private JToken Busca(string ruta, string indicador, int tipo, int capturista) =>
            api.Ok("Captura/" + ruta, new { Indicador = indicador, Tipo = tipo, Capturista = capturista })["Result"];

        [Fact]
        public void LoadedCapturesKeepEveryBaseFieldAndStartPending()
        {
            string folio = Cliente.Unico("F");
            var registro = new
            {
                Folio = folio, Nombre = "Juana Pérez", Cuenta = 123456, ProductoUP = "Oro", Correo = "j@correo.mx",
                Celular = "5512345678", TelefonoFijo = "5550001111", TelefonoTrabajo = "5550002222",
                FechaCaptura = "2026-12-01", Costo = 499, FlagActividad = "A", BancoEmisor = "Banco",
                CondicionTDCAdicional = "Sí", SegRevolvencia = "No", Saldo = 1500, Propension = "Alta", Antiguedad = 4,
                LimiteCredito = 30000, Incremento = 5000, TipoBase = "Nueva", FechaSanitizacion = "2026-11-30"
            };
            // The two records differ only by folio. A search on the shorter folio must return
            // both, in the order given.
            api.Ok("Captura/InsertaCapturas", new[] { registro, registro with { Folio = folio + "b" } });

            var capturas = Busca("ObtieneCapturas", folio, 0, 0);
            Assert.Equal(new[] { folio, folio + "b" }, capturas.Select(c => c.Value<string>("Folio")));
            var captura = (JObject)capturas[0];
            // Each property of the sent record must come back unchanged under the same name, so a
            // base field that the load or the search drops or reformats fails here.
            foreach (var campo in JObject.FromObject(registro).Properties())
            {
                Assert.Equal(campo.Value, captura[campo.Name]);
            }
            // A loaded capture starts in status 1 with no capturista, which reads as 0.
            Assert.Equal(1, captura.Value<int>("IdEstatus"));
            Assert.Equal(0, captura.Value<int>("Capturista"));
        }

        [Fact]
        public void SearchFiltersByTextStatusAndCapturista()
        {
            string folio = Cliente.Unico("F");
            int capturista = api.CreaUsuario(Cliente.Unico("u"), api.CreaSucursal(Cliente.Unico("Sucursal ")));
            int vendida = api.CreaCaptura(folio + "a");
            api.CreaCaptura(folio + "b");
            api.Trabaja(vendida, capturista, 2);

            // Trabaja(vendida, capturista, 2) is expected to give capture a status 2 and that
            // capturista, leaving b untouched. Text alone matches both, adding status 2 or the
            // capturista narrows the result to a, and status 3 matches none.
            Assert.Equal(2, Busca("ObtieneCapturas", folio, 0, 0).Count());
            Assert.Equal(vendida, Busca("ObtieneCapturas", folio, 2, 0).Single().Value<int>("IdCaptura"));
            Assert.Equal(vendida, Busca("ObtieneCapturas", folio, 0, capturista).Single().Value<int>("IdCaptura"));
            Assert.Equal(vendida, Busca("ObtieneCapturasCapturistas", "", 0, capturista).Single().Value<int>("IdCaptura"));
            Assert.Empty(Busca("ObtieneCapturasCapturistas", folio, 3, capturista));
        }

        [Fact]
        public void AssignedCaptureRecordsTheCapturistasWork()
        {
            int capturista = api.CreaUsuario(Cliente.Unico("u"), api.CreaSucursal(Cliente.Unico("Sucursal ")));
            int id = api.CreaCaptura(Cliente.Unico("F"));
            api.Ok("Captura/ActualizaRolCaptura", new { IdCaptura = id, Capturista = capturista });
            api.Ok("Captura/ActualizaCaptura", new { IdCaptura = id, IdEstatus = 4, Adicional = true, Comentario = "Llamar el lunes", MSI = "12", Agendado = true });

            var captura = Busca("ObtieneCapturasCapturistas", "", 0, capturista).Single();
            Assert.Equal(id, captura.Value<int>("IdCaptura"));
            // Assignment and update together stamp FechaCapturista with the current day and fill
            // NombreCapturista from the user created above.
            Assert.StartsWith(Cliente.Hoy, captura.Value<string>("FechaCapturista"));
            Assert.StartsWith("Nombre ", captura.Value<string>("NombreCapturista"));
            Assert.Equal(4, captura.Value<int>("IdEstatus"));
            Assert.True(captura.Value<bool>("Adicional"));
            Assert.True(captura.Value<bool>("Agendado"));
            Assert.Equal("Llamar el lunes", captura.Value<string>("Comentario"));
            Assert.Equal("12", captura.Value<string>("MSI"));
        }
    }
}
