/*
 * Serves the POST endpoint api/Preguntas/ObtienePreguntas, restricted to the Admin policy. It
 * takes no body and returns the list of Preguntas produced by the PreguntasContext service. The
 * context is resolved from the request's services, and the list is wrapped as {"respuesta": [...]}
 * with status 200. Any exception is logged and returned as a 500 error body.
 */
namespace Api.Controllers
{
    using Api.Context;
    using Api.Models.Log;
    using Api.Models.Preguntas;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Cors;
    using Microsoft.AspNetCore.Mvc;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    [EnableCors("APICorsPolicy")]
    [Route("api/Preguntas")]
    [ApiController]
    public class PreguntasController : ControllerBase
    {
        [Route("ObtienePreguntas")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ObtienePreguntas()
        {
            ActionResult respuestaActionResult;
            Log log = new Log();
            PreguntasContext preguntasContext = HttpContext.RequestServices.GetService(typeof(PreguntasContext)) as PreguntasContext;

            try
            {
                // An empty list still serializes as {"respuesta":[]} with status 200, and a null
                // list gives {"respuesta":null}.
                List<Preguntas> respuesta = preguntasContext.ObtienePreguntas();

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
                // Only the exception's Message is logged and sent to the client; the stack trace
                // appears in neither.
                log.RegistraLog($"PreguntasController-ObtienePreguntas, Error: {excepcion.Message}", (int)enumLog.Error);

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
