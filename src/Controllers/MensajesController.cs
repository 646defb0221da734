/*
 * Wraps four POST operations of the MensajesContext service, restricted to the Admin policy:
 * sending a message, answering one, generating a TokenP and validating a TokenP. Each action
 * resolves the context from the request's services, calls one method with the JSON body, and wraps
 * the result in {"respuesta": ...} with status 200. Any exception is written to the log with the
 * controller and action name and returned as {"error": true, "exception": message} with status
 * 500.
 */
namespace Api.Controllers
{
    using Api.Context;
    using Api.Models.Log;
    using Api.Models.Mensajes;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Cors;
    using Microsoft.AspNetCore.Mvc;
    using Newtonsoft.Json;
    using System;

    [EnableCors("APICorsPolicy")]
    [Route("api/Mensajes")]
    [ApiController]
    public class MensajesController : ControllerBase
    {
        [Route("EnviaMensaje")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult EnviaMensaje([FromBody] Envio envio)
        {
            ActionResult respuestaActionResult;
            Log log = new Log();
            // Resolved per request. A null result from the as cast makes the call below throw
            // inside try, which ends in the 500 branch.
            MensajesContext mensajesContext = HttpContext.RequestServices.GetService(typeof(MensajesContext)) as MensajesContext;

            try
            {
                // Whatever Respuesta the context returns is sent back as is; the controller does
                // not inspect it to choose a status code.
                Respuesta respuesta = mensajesContext.EnviaMensaje(envio);

                respuestaActionResult = new ContentResult
                {
                    Content = JsonConvert.SerializeObject(
                        new
                        { respuesta }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }
            catch (Exception excepcion)
            {
                // The log line is prefixed with the controller and action names so entries from
                // the four actions can be told apart. The same message text goes back to the
                // client.
                log.RegistraLog($"MensajesController-EnviaMensaje, Error: {excepcion.Message}", (int)enumLog.Error);

                respuestaActionResult = new ContentResult
                {
                    Content = JsonConvert.SerializeObject(
                        new
                        { error = true, exception = excepcion.Message }),
                    ContentType = "application/json",
                    StatusCode = 500
                };
            }

            return respuestaActionResult;
        }

        [Route("RespuestaMensaje")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult RespuestaMensaje([FromBody] Envio envio)
        {
            ActionResult respuestaActionResult;
            Log log = new Log();
            MensajesContext mensajesContext = HttpContext.RequestServices.GetService(typeof(MensajesContext)) as MensajesContext;

            try
            {
                Respuesta respuesta = mensajesContext.RespuestaMensaje(envio);

                respuestaActionResult = new ContentResult
                {
                    Content = JsonConvert.SerializeObject(
                        new
                        { respuesta }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }
            catch (Exception excepcion)
            {
                log.RegistraLog($"MensajesController-RespuestaMensaje, Error: {excepcion.Message}", (int)enumLog.Error);

                respuestaActionResult = new ContentResult
                {
                    Content = JsonConvert.SerializeObject(
                        new
                        { error = true, exception = excepcion.Message }),
                    ContentType = "application/json",
                    StatusCode = 500
                };
            }

            return respuestaActionResult;
        }

        [Route("GeneraToken")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult GeneraToken([FromBody] TokenP token)
        {
            ActionResult respuestaActionResult;
            Log log = new Log();
            MensajesContext mensajesContext = HttpContext.RequestServices.GetService(typeof(MensajesContext)) as MensajesContext;

            try
            {
                TokenP respuesta = mensajesContext.GeneraToken(token);

                // The TokenP from the context is serialized whole under respuesta, so every public
                // property it carries reaches the client.
                respuestaActionResult = new ContentResult
                {
                    Content = JsonConvert.SerializeObject(
                        new
                        { respuesta }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }
            catch (Exception excepcion)
            {
                log.RegistraLog($"MensajesController-GeneraToken, Error: {excepcion.Message}", (int)enumLog.Error);

                respuestaActionResult = new ContentResult
                {
                    Content = JsonConvert.SerializeObject(
                        new
                        { error = true, exception = excepcion.Message }),
                    ContentType = "application/json",
                    StatusCode = 500
                };
            }

            return respuestaActionResult;
        }

        [Route("ValidaToken")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ValidaToken([FromBody] TokenP token)
        {
            ActionResult respuestaActionResult;
            Log log = new Log();
            MensajesContext mensajesContext = HttpContext.RequestServices.GetService(typeof(MensajesContext)) as MensajesContext;

            try
            {
                // A false result is still a 200 with {"respuesta": false}; only an exception
                // produces the 500 error body.
                bool respuesta = mensajesContext.ValidaToken(token);

                respuestaActionResult = new ContentResult
                {
                    Content = JsonConvert.SerializeObject(
                        new
                        { respuesta }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }
            catch (Exception excepcion)
            {
                // Logged with enumLog.Error cast to int, the same level used by every catch in
                // these controllers.
                log.RegistraLog($"MensajesController-ValidaToken, Error: {excepcion.Message}", (int)enumLog.Error);

                respuestaActionResult = new ContentResult
                {
                    Content = JsonConvert.SerializeObject(
                        new
                        { error = true, exception = excepcion.Message }),
                    ContentType = "application/json",
                    StatusCode = 500
                };
            }

            return respuestaActionResult;
        }
    }
}
