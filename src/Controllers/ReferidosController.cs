/*
 * Provides two POST endpoints over the ReferidosContext service, restricted to the Admin policy.
 * One returns a Referidos list selected by a ReporteReferidos body, and the other inserts the
 * Referidos record it receives. Both resolve the context from the request's services and catch
 * every exception. A caught exception is logged with the controller and action name and answered
 * with the shared {"error": true, "exception": message} body and status 500.
 */
namespace Api.Controllers
{
    using Api.Context;
    using Api.Models.Log;
    using Api.Models.Referidos;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Cors;
    using Microsoft.AspNetCore.Mvc;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    [EnableCors("APICorsPolicy")]
    [Route("api/Referidos")]
    [ApiController]
    public class ReferidosController : ControllerBase
    {
        [Route("ObtieneReferidos")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ObtieneReferidos([FromBody] ReporteReferidos reporteReferidos)
        {
            ActionResult respuestaActionResult;
            Log log = new Log();
            ReferidosContext referidosContext = HttpContext.RequestServices.GetService(typeof(ReferidosContext)) as ReferidosContext;

            try
            {
                // The list is returned whole under respuesta; no paging or trimming happens here.
                List<Referidos> respuesta = referidosContext.ObtieneReferidos(reporteReferidos);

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
                log.RegistraLog($"ReferidosController-ObtieneReferidos, Error: {excepcion.Message}", (int)enumLog.Error);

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

        [Route("InsertaReferidos")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult InsertaReferidos([FromBody] Referidos referidos)
        {
            ActionResult respuestaActionResult;
            Log log = new Log();
            // The context is resolved separately in each action; the two actions share no instance
            // state, since the controller has no fields.
            ReferidosContext referidosContext = HttpContext.RequestServices.GetService(typeof(ReferidosContext)) as ReferidosContext;

            try
            {
                // Success is reported as {"respuesta": true} once the call returns without an
                // exception; no value from the insert is read.
                referidosContext.InsertaReferidos(referidos);

                respuestaActionResult = new ContentResult
                {
                    Content = JsonConvert.SerializeObject(
                        new
                        { respuesta = true }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }
            catch (Exception excepcion)
            {
                // The Log instance is created per request at the top of the action and is used
                // only on this failure path.
                log.RegistraLog($"ReferidosController-InsertaReferidos, Error: {excepcion.Message}", (int)enumLog.Error);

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
