/*
 * Checks the message routes: one-time tokens tied to a capture, sending an SMS through the
 * gateway, and recording a customer's reply. Tokens come from GeneraToken and are checked with
 * ValidaToken. The reply test then reads the token and the answer back from the general capture
 * report of a branch made just for it.
 */
using System.Linq;
using Xunit;

namespace Api.Tests
{
    /// <summary>Sending a message needs the SMS gateway stand-in running (scripts/sms.sh).</summary>
    public class MensajesTests : IClassFixture<Cliente>
    {
        private readonly Cliente api;

        public MensajesTests(Cliente api)
        {
            this.api = api;
        }

        private string GeneraToken(int idCaptura) =>
            api.Ok("Mensajes/GeneraToken", new { IdCaptura = idCaptura, TokenAdmin = true })["respuesta"].Value<string>("Token");

        private bool ValidaToken(int idCaptura, string token) =>
            api.Ok("Mensajes/ValidaToken", new { IdCaptura = idCaptura, Token = token }).Value<bool>("respuesta");

        [Fact]
        public void OnlyTheCapturesLatestTokenValidates()
        {
            int id = api.CreaCaptura(Cliente.Unico("M")), otra = api.CreaCaptura(Cliente.Unico("M"));
            string primero = GeneraToken(id);
            Assert.Matches("^[0-9]{6}$", primero);
            Assert.True(ValidaToken(id, primero));
            Assert.False(ValidaToken(otra, primero));

            string segundo = GeneraToken(id);
            Assert.True(ValidaToken(id, segundo));
            // Six digits can repeat, so the old token stays valid exactly when the new one happens
            // to equal it; otherwise only the latest token validates.
            Assert.Equal(primero == segundo, ValidaToken(id, primero));
        }

        [Fact]
        public void GatewayAcceptsAMessageAndRefusesAMalformedPhone()
        {
            // Both calls answer 200; the gateway's acceptance or refusal is in respuesta.status
            // and respuesta.error.
            var aceptado = api.Ok("Mensajes/EnviaMensaje", new { auth = "clave", phone = "5512345678", msg = "Su token es 123456", id = "7" })["respuesta"];
            Assert.True(aceptado.Value<bool>("status"));
            Assert.False(aceptado.Value<bool>("error"));
            Assert.Equal("5512345678", aceptado["description"].Value<string>("phone"));
            Assert.True(aceptado["description"].Value<int>("message_id") > 0);

            var rechazado = api.Ok("Mensajes/EnviaMensaje", new { auth = "clave", phone = "55-12", msg = "hola", id = "7" })["respuesta"];
            Assert.False(rechazado.Value<bool>("status"));
            Assert.True(rechazado.Value<bool>("error"));
        }

        [Fact]
        public void MessageAnswerIsRecordedOnlyWithTheTokenAndShowsInTheGeneralReport()
        {
            int sucursal = api.CreaSucursal(Cliente.Unico("Sucursal "));
            int id = api.CreaCaptura(Cliente.Unico("M"));
            // Working the capture with a user of the new branch is what puts it in that branch's
            // report below.
            api.Trabaja(id, api.CreaUsuario(Cliente.Unico("u"), sucursal), 2);
            string token = GeneraToken(id);

            // Prefixing x makes a token that cannot match, so this reply must not be recorded.
            var ajeno = api.Ok("Mensajes/RespuestaMensaje", new { captura = id.ToString(), token = "x" + token, msg = "NO" })["respuesta"];
            Assert.False(ajeno.Value<bool>("status"));
            var respuesta = api.Ok("Mensajes/RespuestaMensaje", new { captura = id.ToString(), token, msg = "SI" })["respuesta"];
            Assert.True(respuesta.Value<bool>("status"));

            // Only this capture was worked by a user of the new branch, so today's report for that
            // branch has exactly one row.
            var fila = api.Ok("Reportes/ReporteCapturaDratarel", new { FechaInicio = Cliente.Hoy, FechaFin = Cliente.Hoy, IdSucursales = sucursal })["Data"].Single();
            Assert.Equal(token, fila.Value<string>("Token"));
            Assert.Equal("SI", fila.Value<string>("RespuestaMensaje"));
        }
    }
}
