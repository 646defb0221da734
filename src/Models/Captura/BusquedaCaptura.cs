/*
 * Search filter read from the body of both capture query endpoints.
 */
namespace Api.Models.Captura
{
    public class BusquedaCaptura
    {
        public string Indicador { get; set; }
        public int Tipo { get; set; }
        public int Capturista { get; set; }
    }
}
