/*
 * Handles the confirmation messages of captures: it issues and checks a token per capture in
 * MySQL, sends a text through an HTTP gateway, and stores the answer that comes back. The token
 * methods follow the pattern of the other contexts, opening a connection per call and rethrowing
 * after logging. EnviaMensaje and RespuestaMensaje instead catch every exception and report it as
 * error = true in the returned Respuesta. The gateway calls of all instances share one static
 * HttpClient.
 */
using Api.Models.Log;
using Api.Models.Mensajes;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Data;
using System.Net.Http;
using System.Text;

namespace Api.Context
{
    /// <summary>
    /// Confirmation tokens and message answers of the captures, kept through stored procedures, and
    /// text messages sent through the SMS gateway whose address Startup hands in.
    /// </summary>
    public class MensajesContext
    {
        /// <summary>
        /// Static, so one client and its connection pool serve every instance and every send,
        /// rather than a new client per message.
        /// </summary>
        private static readonly HttpClient cliente = new HttpClient();

        public string ConnectionString { get; set; }
        public string UrlPasarela { get; set; }
        public Log log = new Log();

        /// <summary>
        /// urlPasarela is the address that every EnviaMensaje call posts to.
        /// </summary>
        public MensajesContext(string connectionString, string urlPasarela)
        {
            this.ConnectionString = connectionString;
            this.UrlPasarela = urlPasarela;
        }

        private MySqlConnection GetConnection()
        {
            return new MySqlConnection(ConnectionString);
        }

        /// <summary>
        /// Stores a new confirmation token for the capture, in place of any earlier one, and
        /// returns the request with the token filled in.
        /// </summary>
        public TokenP GeneraToken(TokenP token)
        {
            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_inserta_token";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_id_captura", token.IdCaptura);
                    cmd.Parameters["@p_id_captura"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_token_admin", token.TokenAdmin);
                    cmd.Parameters["@p_token_admin"].Direction = ParameterDirection.Input;
                    // The token the procedure returns is copied into the same object the caller
                    // passed. With several rows the last one wins; with none, Token keeps whatever
                    // value the caller sent.
                    using (MySqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            token.Token = dr["token"].ToString();
                        }
                    }
                }
                catch (Exception e)
                {
                    log.RegistraLog("MensajesContext-GeneraToken, Error: " + e.Message, (int)enumLog.Error);
                    throw;
                }
                return token;
            }
        }

        public bool ValidaToken(TokenP token)
        {
            // Starts false, so a procedure that returns no row means the token is not valid.
            bool valido = false;
            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_valida_token";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_id_captura", token.IdCaptura);
                    cmd.Parameters["@p_id_captura"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_token", token.Token);
                    cmd.Parameters["@p_token"].Direction = ParameterDirection.Input;
                    using (MySqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            // Valid only when the last row's valido text is exactly "1".
                            valido = dr["valido"].ToString().Equals("1");
                        }
                    }
                }
                catch (Exception e)
                {
                    log.RegistraLog("MensajesContext-ValidaToken, Error: " + e.Message, (int)enumLog.Error);
                    throw;
                }
                return valido;
            }
        }

        /// <summary>
        /// Sends the message through the gateway and returns the gateway's own answer, whatever its
        /// HTTP status; a failed call answers error.
        /// </summary>
        public Respuesta EnviaMensaje(Envio envio)
        {
            // Starts as an error, so any exception below leaves the caller an error answer.
            Respuesta respuesta = new Respuesta { error = true };
            try
            {
                // The anonymous object takes its property names from the members, so the JSON keys
                // are auth, phone, msg and id; other members of Envio, such as captura and token,
                // are not sent.
                string cuerpo = JsonConvert.SerializeObject(new { envio.auth, envio.phone, envio.msg, envio.id });
                // GetAwaiter().GetResult() blocks the calling thread until the request finishes,
                // and it throws the request's own exception rather than an AggregateException.
                using (HttpResponseMessage mensaje = cliente.PostAsync(UrlPasarela, new StringContent(cuerpo, Encoding.UTF8, "application/json")).GetAwaiter().GetResult())
                {
                    // A body that is not valid JSON throws here and falls to the catch, which
                    // keeps the error answer; a body of JSON null gives a null result.
                    respuesta = JsonConvert.DeserializeObject<Respuesta>(mensaje.Content.ReadAsStringAsync().GetAwaiter().GetResult());
                }
            }
            catch (Exception e)
            {
                // The exception is only logged; unlike in the token methods, it is not rethrown.
                log.RegistraLog("MensajesContext-EnviaMensaje, Error: " + e.Message, (int)enumLog.Error);
            }
            return respuesta;
        }

        /// <summary>
        /// Records msg as the answer to the message of capture captura whose token is token; status
        /// tells whether such a token was found.
        /// </summary>
        public Respuesta RespuestaMensaje(Envio envio)
        {
            // Starts as an error, so a missing row and a failure both reach the caller as error =
            // true.
            Respuesta respuesta = new Respuesta { error = true };
            using (MySqlConnection conn = GetConnection())
            {
                MySqlCommand cmd = new MySqlCommand();
                try
                {
                    conn.Open();
                    cmd.Connection = conn;
                    cmd.CommandText = "sp_actualiza_respuesta_mensaje";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@p_id_captura", envio.captura);
                    cmd.Parameters["@p_id_captura"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_token", envio.token);
                    cmd.Parameters["@p_token"].Direction = ParameterDirection.Input;
                    cmd.Parameters.AddWithValue("@p_respuesta_mensaje", envio.msg);
                    cmd.Parameters["@p_respuesta_mensaje"].Direction = ParameterDirection.Input;
                    using (MySqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            // actualizados is the count of changed rows that the procedure
                            // reports. A count of 1 gives status true and error false, while 0
                            // gives status false and error true, so the two flags disagree once a
                            // row is read.
                            respuesta.status = int.Parse(dr["actualizados"].ToString()) > 0;
                            respuesta.error = !respuesta.status;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Swallowed as in EnviaMensaje, so respuesta keeps whatever flags it held when
                    // the failure happened.
                    log.RegistraLog("MensajesContext-RespuestaMensaje, Error: " + e.Message, (int)enumLog.Error);
                }
                return respuesta;
            }
        }
    }
}
