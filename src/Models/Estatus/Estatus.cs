/*
 * Status entry pairing a numeric id with its display name.
 */
namespace Api.Models.Estatus
{
    public class Estatus
    {
        public int IdEstatus { get; set; }
        public string Nombre { get; set; }
    }
}
