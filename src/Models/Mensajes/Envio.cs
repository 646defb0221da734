/*
 * Shapes for an outgoing message request, its reply and a token result. Newtonsoft writes the
 * lowercase property names unchanged as JSON keys.
 */
namespace Api.Models.Mensajes
{
    public class Envio
    {
        public string auth { get; set; }
        public string phone { get; set; }
        public string msg { get; set; }
        public string id { get; set; }
        public string token { get; set; }
        public string captura { get; set; }
    }

    public class Respuesta
    {
        public bool status { get; set; }
        /// <summary>
        /// Kept as a raw JObject, so any JSON object can be held here without a matching class.
        /// </summary>
        public Newtonsoft.Json.Linq.JObject description { get; set; }
        public bool error { get; set; }
    }

    public class TokenP
    {
        public string Token { get; set; }
        public bool TokenAdmin { get; set; }
        public int IdCaptura { get; set; }
        public string RespuestaMensaje { get; set; }

    }
}
