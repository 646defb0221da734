/*
 * Checks user login codes, blocking after failed attempts, updates and refused inserts. Each test
 * makes its own user in a branch created fresh for every test instance. LogIn returns the
 * Resultado code, which the tests show as 1 for success, 0 for a wrong password or unknown user, 2
 * for an inactive user and 3 for a blocked one.
 */
using System.Linq;
using System.Net;
using Xunit;

namespace Api.Tests
{
    public class UsuariosTests : IClassFixture<Cliente>
    {
        private readonly Cliente api;
        private readonly int sucursal;

        public UsuariosTests(Cliente api)
        {
            this.api = api;
            sucursal = api.CreaSucursal(Cliente.Unico("Sucursal usuarios "));
        }

        /// <summary>
        /// Only the code is returned; the full answer also carries the user's id and branch, as the
        /// first test checks.
        /// </summary>
        private int LogIn(string usuario, string clave) =>
            api.Ok("Usuario/Login", new { Usuario = usuario, Clave = clave, IdAplicacion = 1 })["Result"].Value<int>("Resultado");

        [Fact]
        public void LogInBlocksAfterThreeWrongPasswordsUntilUnblocked()
        {
            string usuario = Cliente.Unico("u");
            int id = api.CreaUsuario(usuario, sucursal);

            var correcto = api.Ok("Usuario/Login", new { Usuario = usuario, Clave = "clave1", IdAplicacion = 1 })["Result"];
            Assert.Equal(1, correcto.Value<int>("Resultado"));
            Assert.Equal(id, correcto.Value<int>("IdUsuario"));
            Assert.Equal(sucursal, correcto.Value<int>("IdSucursales"));
            Assert.Equal(0, LogIn(Cliente.Unico("nadie"), "clave1"));

            Assert.Equal(0, LogIn(usuario, "otra"));
            // The password check is case sensitive, and this miss counts as the second failure.
            Assert.Equal(0, LogIn(usuario, "CLAVE1"));
            Assert.Equal(3, LogIn(usuario, "otra"));
            // Once blocked, even the right password answers 3 until Desbloquea clears it.
            Assert.Equal(3, LogIn(usuario, "clave1"));

            api.Ok("Usuario/Desbloquea", new { IdUsuario = id });
            Assert.Equal(1, LogIn(usuario, "clave1"));
        }

        [Fact]
        public void RightLogInClearsTheFailureCount()
        {
            string usuario = Cliente.Unico("u");
            api.CreaUsuario(usuario, sucursal);

            LogIn(usuario, "otra");
            LogIn(usuario, "otra");
            Assert.Equal(1, LogIn(usuario, "clave1"));
            LogIn(usuario, "otra");
            // The success reset the count, so two more misses give 0 rather than the 3 that a
            // third miss in a row would give.
            Assert.Equal(0, LogIn(usuario, "otra"));
        }

        [Fact]
        public void UserIsListedUpdatedAndAnInactiveOneCannotLogIn()
        {
            string usuario = Cliente.Unico("u");
            int id = api.CreaUsuario(usuario, sucursal);
            var lista = api.Ok("Usuario/ObtieneUsuarios", new { IdUsuario = id, IdAplicacion = 1 })["Result"];
            // CreaUsuario sets ApellidoPaterno to the login name, so that field identifies the
            // user.
            Assert.Equal(usuario, lista.Single().Value<string>("ApellidoPaterno"));
            Assert.True(api.Ok("Usuario/UsuarioActivo", new { IdUsuario = id }).Value<bool>("Result"));

            api.Ok("Usuario/ActualizaUsuario", new
            {
                IdUsuario = id, Usuario = usuario, Clave = "nueva", Nombre = "Otro", ApellidoPaterno = "P",
                ApellidoMaterno = "M", CorreoElectronico = "o@correo.mx", IdPuesto = 2, IdRol = 2, Activo = false,
                IdSucursales = sucursal, IdAplicacion = 1
            });

            var usuarioActualizado = api.Ok("Usuario/ObtieneUsuarios", new { IdUsuario = id, IdAplicacion = 1 })["Result"].Single();
            Assert.Equal("Otro", usuarioActualizado.Value<string>("Nombre"));
            Assert.Equal(2, usuarioActualizado.Value<int>("IdRol"));
            Assert.False(usuarioActualizado.Value<bool>("Activo"));
            Assert.False(api.Ok("Usuario/UsuarioActivo", new { IdUsuario = id }).Value<bool>("Result"));
            // The new password answers 2 rather than 1, because the account is now inactive.
            Assert.Equal(2, LogIn(usuario, "nueva"));
        }

        [Fact]
        public void InsertOrUpdateThatTheDatabaseRefusesAnswersAnError()
        {
            // Two users, so that the update can try to take the first one's login name.
            string usuario = Cliente.Unico("u"), otro = Cliente.Unico("u");
            api.CreaUsuario(usuario, sucursal);
            int id = api.CreaUsuario(otro, sucursal);
            var duplicado = new
            {
                Usuario = usuario, Clave = "clave1", Nombre = "Nombre", ApellidoPaterno = "P", ApellidoMaterno = "M",
                CorreoElectronico = "d@correo.mx", IdPuesto = 1, IdRol = 1, IdSucursales = sucursal, IdAplicacion = 1
            };
            var (estado, json) = api.Post("Usuario/InsertaUsuario", duplicado);
            // The database refuses a repeated login name; the route answers 500 with Error true in
            // its body.
            Assert.Equal(HttpStatusCode.InternalServerError, estado);
            Assert.True(json.Value<bool>("Error"));

            Assert.Equal(HttpStatusCode.InternalServerError, api.Post("Usuario/ActualizaUsuario", new
            {
                IdUsuario = id, Usuario = usuario, Clave = "nueva", Nombre = "Otro", ApellidoPaterno = "P",
                ApellidoMaterno = "M", CorreoElectronico = "o@correo.mx", IdPuesto = 1, IdRol = 1, Activo = true,
                IdSucursales = sucursal, IdAplicacion = 1
            }).Estado);
            // The refused update leaves the user's login name unchanged.
            Assert.Equal(otro, api.Ok("Usuario/ObtieneUsuarios", new { IdUsuario = id, IdAplicacion = 1 })["Result"].Single().Value<string>("Usuario"));
        }
    }
}
