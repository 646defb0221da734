/*
 * Branch entry with id, name, application id and an active flag.
 */
namespace Api.Models.Sucursales
{
    public class Sucursales
    {
        public int IdSucursales { get; set; }
        public string NombreSucursal { get; set; }
        public int IdAplicacion { get; set; }
        public bool Activo { get; set; }
    }
}
