/*
 * Lets callers that meet the Admin policy query, insert and update Puestos records through the
 * PuestosContext service, each via its own POST route under api/Puestos. Every action resolves the
 * context from the request's services per call and runs one context method inside try. Success
 * maps to status 200 and any exception to a logged 500 error body. Queries return the list under
 * respuesta; writes return only respuesta: true.
 */
namespace Api.Controllers
{
    using Api.Context;
    using Api.Models.Log;
    using Api.Models.Puestos;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Cors;
    using Microsoft.AspNetCore.Mvc;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    [EnableCors("APICorsPolicy")]
    [Route("api/Puestos")]
    [ApiController]
    public class PuestosController : ControllerBase
    {
        [Route("ObtienePuestos")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ObtienePuestos([FromBody] Puestos puesto)
        {
            ActionResult respuestaActionResult;
            Log log = new Log();
            // A null from the as cast, such as when the context is not registered, surfaces as an
            // exception inside try and therefore as a 500 rather than an unhandled error.
            PuestosContext puestosContext = HttpContext.RequestServices.GetService(typeof(PuestosContext)) as PuestosContext;

            try
            {
                List<Puestos> respuesta = puestosContext.ObtienePuestos(puesto);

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
                log.RegistraLog($"PuestosController-ObtienePuestos, Error: {excepcion.Message}", (int)enumLog.Error);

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

        [Route("InsertaPuesto")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult InsertaPuesto([FromBody] Puestos puesto)
        {
            ActionResult respuestaActionResult;
            Log log = new Log();
            PuestosContext puestosContext = HttpContext.RequestServices.GetService(typeof(PuestosContext)) as PuestosContext;

            try
            {
                // No value from the insert is read. The response carries true whenever the call
                // returns without throwing, so a context method that reports failure without
                // throwing still yields {"respuesta": true}.
                puestosContext.InsertaPuesto(puesto);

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
                // The action name in the log prefix is what separates insert failures from update
                // failures in the log.
                log.RegistraLog($"PuestosController-InsertaPuesto, Error: {excepcion.Message}", (int)enumLog.Error);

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

        [Route("ActualizaPuesto")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ActualizaPuesto([FromBody] Puestos puesto)
        {
            ActionResult respuestaActionResult;
            Log log = new Log();
            PuestosContext puestosContext = HttpContext.RequestServices.GetService(typeof(PuestosContext)) as PuestosContext;

            try
            {
                // As with the insert, success is inferred from the absence of an exception.
                puestosContext.ActualizaPuesto(puesto);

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
                log.RegistraLog($"PuestosController-ActualizaPuesto, Error: {excepcion.Message}", (int)enumLog.Error);

                // Uses the same error shape as every other action, {"error": true, "exception":
                // message}, so callers can test the error flag uniformly.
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
