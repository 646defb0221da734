/*
 * Runs the API inside the test process and drives it over HTTP with JSON bodies, shared by the
 * test classes through xUnit class fixtures. Every request goes through Post, which first logs in
 * through Token for a fresh bearer token unless the user is null. Ok adds the 200 check, and the
 * Crea helpers insert a row and then read it back by its unique name to learn its id.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Microsoft.AspNetCore.Mvc.Testing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Api.Tests
{
    /// <summary>
    /// Hosts the API in process through Program.CreateHostBuilder and calls its routes over HTTP
    /// as the front end does: a fresh bearer token from api/Login on each call, since tokens last
    /// one minute.
    /// </summary>
    public class Cliente : WebApplicationFactory<Program>
    {
        /// <summary>
        /// Local date as yyyy-MM-dd, which the report tests send as both ends of the range so that
        /// rows made during today's run match.
        /// </summary>
        public static string Hoy => DateTime.Now.ToString("yyyy-MM-dd");

        /// <summary>
        /// The prefix plus the first eight hex digits of a new GUID, so that rows left by earlier
        /// runs never make the Single lookups below find two matches.
        /// </summary>
        public static string Unico(string prefijo) => prefijo + Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>
        /// Each call makes a new client and, unless usuario is null, logs in first, so one call
        /// costs two requests. A null user sends no Authorization header, as login and the
        /// unauthenticated checks need. An empty response body comes back as a null Cuerpo rather
        /// than a parse error.
        /// </summary>
        public (HttpStatusCode Estado, JToken Cuerpo) Post(string ruta, object cuerpo, string usuario = "admin")
        {
            HttpClient http = CreateClient();
            if (usuario != null)
            {
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Token(usuario));
            }
            HttpResponseMessage respuesta = http.PostAsync("api/" + ruta,
                new StringContent(JsonConvert.SerializeObject(cuerpo), Encoding.UTF8, "application/json")).Result;
            string texto = respuesta.Content.ReadAsStringAsync().Result;
            return (respuesta.StatusCode, texto.Length == 0 ? null : JToken.Parse(texto));
        }

        public JToken Ok(string ruta, object cuerpo)
        {
            var (estado, json) = Post(ruta, cuerpo);
            Assert.Equal(HttpStatusCode.OK, estado);
            return json;
        }

        public string Token(string usuario)
        {
            // The null user here is what stops Post from calling Token again without end.
            var (estado, json) = Post("Login", new { UserName = usuario, Password = "1234" }, null);
            Assert.Equal(HttpStatusCode.OK, estado);
            return json.Value<string>("token");
        }

        public int CreaSucursal(string nombre)
        {
            Ok("Sucursales/InsertaSucursal", new { NombreSucursal = nombre, IdAplicacion = 1 });
            // The id is found by matching the name among all branches of application 1; Single
            // fails if the name is missing or repeated.
            return Ok("Sucursales/ObtieneSucursales", new { IdAplicacion = 1 })["Sucursales"]
                .Single(s => s.Value<string>("NombreSucursal") == nombre).Value<int>("IdSucursales");
        }

        public int CreaUsuario(string usuario, int idSucursales, string clave = "clave1")
        {
            Ok("Usuario/InsertaUsuario", new
            {
                Usuario = usuario, Clave = clave, Nombre = "Nombre", ApellidoPaterno = usuario,
                ApellidoMaterno = "M", CorreoElectronico = usuario + "@correo.mx", IdPuesto = 1, IdRol = 1,
                IdSucursales = idSucursales, IdAplicacion = 1
            });
            return Ok("Usuario/ObtieneUsuarios", new { IdUsuario = 0, IdAplicacion = 1 })["Result"]
                .Single(u => u.Value<string>("Usuario") == usuario).Value<int>("IdUsuario");
        }

        /// <summary>Loads one capture with the folio and cost given and returns its id.</summary>
        public int CreaCaptura(string folio, int costo = 100)
        {
            Ok("Captura/InsertaCapturas", new[] { new { Folio = folio, Nombre = "Cliente " + folio, Celular = "5512345678", Costo = costo } });
            return Ok("Captura/ObtieneCapturas", new { Indicador = folio, Tipo = 0, Capturista = 0 })["Result"]
                .Single().Value<int>("IdCaptura");
        }

        /// <summary>Assigns the capture to the capturista and records the status.</summary>
        public void Trabaja(int idCaptura, int capturista, int idEstatus)
        {
            Ok("Captura/ActualizaRolCaptura", new { IdCaptura = idCaptura, Capturista = capturista });
            Ok("Captura/ActualizaCaptura", new { IdCaptura = idCaptura, IdEstatus = idEstatus, Comentario = "", MSI = "" });
        }
    }
}
