/*
 * Checks login, the role rules on protected routes and the password encryption routes. It uses raw
 * Post calls so that status codes other than 200 can be asserted.
 */
using System.Net;
using Xunit;

namespace Api.Tests
{
    public class SesionTests : IClassFixture<Cliente>
    {
        private readonly Cliente api;

        public SesionTests(Cliente api)
        {
            this.api = api;
        }

        [Fact]
        public void LoginGivesATokenAndTheUserOnlyForTheRightPassword()
        {
            var (estado, json) = api.Post("Login", new { UserName = "admin", Password = "1234" }, null);
            Assert.Equal(HttpStatusCode.OK, estado);
            Assert.False(string.IsNullOrEmpty(json.Value<string>("token")));
            Assert.Equal("Admin", json["userDetails"].Value<string>("userRole"));

            // A wrong password answers 401 rather than an empty token.
            Assert.Equal(HttpStatusCode.Unauthorized, api.Post("Login", new { UserName = "admin", Password = "4321" }, null).Estado);
        }

        [Fact]
        public void AdminRoutesRefuseNoTokenAndTheUserRole()
        {
            Assert.Equal(HttpStatusCode.Unauthorized, api.Post("Estatus/ObtieneEstatus", new { }, null).Estado);
            // The user account must log in with the same password as admin, because Token asserts
            // that the login succeeds.
            Assert.Equal(HttpStatusCode.Forbidden, api.Post("Estatus/ObtieneEstatus", new { }, "user").Estado);
        }

        [Fact]
        public void EncryptedPasswordDecryptsBackThroughBothRoutesOnlyForAnAdmin()
        {
            // Encrypt needs no token; both decrypting routes then turn its output back into the
            // original text, and both of them do need one.
            var (_, cifrada) = api.Post("Login/Encrypt", new { Clave = "mi clave" }, null);
            string clave = cifrada.Value<string>("clave");
            Assert.NotEqual("mi clave", clave);

            Assert.Equal("mi clave", api.Ok("Login/Decrypt", new { Clave = clave }).Value<string>("clave"));
            Assert.Equal("mi clave", api.Ok("Usuario/Des", new { Clave = clave }).Value<string>("Result"));
            Assert.Equal(HttpStatusCode.Unauthorized, api.Post("Login/Decrypt", new { Clave = clave }, null).Estado);
            Assert.Equal(HttpStatusCode.Unauthorized, api.Post("Usuario/Des", new { Clave = clave }, null).Estado);
        }
    }
}
