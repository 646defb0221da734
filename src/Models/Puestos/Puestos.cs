/*
 * Job position entry with id, name, application id and active flag.
 */
namespace Api.Models.Puestos
{
    public class Puestos
    {
        public int IdPuesto { get; set; }
        public string Puesto { get; set; }
        public int IdAplicacion { get; set; }
        public bool Activo { get; set; }
    }
}
