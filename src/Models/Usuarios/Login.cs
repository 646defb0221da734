/*
 * A login request carries user name, key and application id. The result returns a numeric code, a
 * message, and the user's role, id and branch.
 */
namespace Api.Models.Usuarios
{
    public class Login
    {
        public string Usuario { get; set; }
        public string Clave { get; set; }
        public int IdAplicacion { get; set; }
    }

    public class ResultadoLogin
    {
        public int Resultado { get; set; }
        public string Mensaje { get; set; }
        public string Usuario { get; set; }
        public int IdRol { get; set; }
        public int IdUsuario { get; set; }
        public int IdSucursales { get; set; }
    }
}
