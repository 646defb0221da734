/*
 * Carries a token string, an admin flag and a capture id together.
 */
namespace Api.Models.Calidad
{
    public class Calidad
    {
        public string Token { get; set; }
        public bool TokenAdmin { get; set; }
        public int IdCaptura { get; set; }
    }
}
