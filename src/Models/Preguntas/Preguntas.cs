/*
 * Question record with id, text, a numeric grade and an active flag.
 */
namespace Api.Models.Preguntas
{
    public class Preguntas
    {
        public int IdPreguntas { get; set; }
        public string Pregunta { get; set; }
        public int Calificacion { get; set; }
        public bool Activo { get; set; }
    }
}
