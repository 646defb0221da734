/*
 * User account with name parts and email. Position, role, branch and application are held as
 * numeric ids, alongside an active flag and a Clave string.
 */
namespace Api.Models.Usuarios
{
    public class Usuarios
    {
        public int IdUsuario { get; set; }
        public string Usuario { get; set; }
        public string Clave { get; set; }
        public string Nombre { get; set; }
        public string ApellidoPaterno { get; set; }
        public string ApellidoMaterno { get; set; }
        public string CorreoElectronico { get; set; }
        public int IdPuesto { get; set; }
        public int IdRol { get; set; }
        public bool Activo { get; set; }
        public int IdSucursales { get; set; }
        public int IdAplicacion { get; set; }
    }
}
