/*
 * A referral record and a date-range filter for referral reports that is scoped by a branch id.
 */
namespace Api.Models.Referidos
{
    public class Referidos
    {
        /// <summary>
        /// Carries both the numeric IdEstatus and the status text Estatus, so a single row can be
        /// shown without a separate status lookup.
        /// </summary>
        public int IdReferidos { get; set; }
        public string Nombre { get; set; }
        public string Celular { get; set; }
        public int IdEstatus { get; set; }
        public string Estatus { get; set; }
        public string FechaCapturista { get; set; }
        public int Capturista { get; set; }
    }

    public class ReporteReferidos
    {
        public string FechaInicio { get; set; }
        public string FechaFin { get; set; }
        public int IdSucursales { get; set; }
    }
}
