/*
 * Role entry scoped to an application, and a link row pairing a role id with a view id.
 */
namespace Api.Models.Roles
{
    public class Roles
    {
        public int IdRol { get; set; }
        public string Rol { get; set; }
        public int IdAplicacion { get; set; }
        public bool Activo { get; set; }
    }

    public class RolVistas
    {
        public int IdRol { get; set; }
        public int IdVista { get; set; }
    }
}
