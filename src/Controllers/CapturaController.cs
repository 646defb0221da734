/*
 * Exposes admin-only POST endpoints under api/Captura that insert, query and update capture
 * records by handing each request body to a CapturaContext. Every action follows the same shape.
 * It resolves the context from the request services, then calls one context method inside a try.
 * On success it returns a 200 JSON ContentResult wrapping the outcome in ResultadoOK, serialized
 * with Newtonsoft. On any exception it writes the message to the console through Log and returns a
 * 500 wrapping ResultadoExcepcion. The controller keeps no state of its own; the context it
 * resolves is the single instance Startup registers.
 */
using Api.Context;
using Api.Models.Captura;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using static Api.Models.Respuestas;

namespace Api.Controllers
{
    /// <summary>
    /// The policy name must match the one added in Startup, where the same policy is also applied
    /// to the whole pipeline by UseCors.
    /// </summary>
    [EnableCors("APICorsPolicy")]
    [Route("api/Captura")]
    [ApiController]
    public class CapturaController : ControllerBase
    {
        /// <summary>
        /// The full path is api/Captura/InsertaCapturas. The Admin policy lets a request through
        /// only if the user is authenticated and holds the role Admin.
        /// </summary>
        [Route("InsertaCapturas")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult InsertaCapturas([FromBody] List<Captura> capturas)
        {
            ActionResult result;
            Api.Models.Log.Log log = new Api.Models.Log.Log();
            // The "as" cast yields null if the type is not registered. The call on the next use
            // then throws NullReferenceException inside the try, so the client gets the 500 error
            // body rather than an unhandled failure.
            CapturaContext context = HttpContext.RequestServices.GetService(typeof(CapturaContext)) as CapturaContext;

            try
            {
                // The whole list goes to the context in one call, and success is reported only if
                // that call returns without throwing.
                context.InsertaCapturas(capturas);

                result = new ContentResult
                {
                    Content = JsonConvert.SerializeObject(new ResultadoOK<bool>(true)),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception ex)
            {
                // Only ex.Message is logged, not the stack trace. The numeric type passed is 3,
                // the value of enumLog.Error.
                log.RegistraLog("CapturaController-InsertaCaptura, Error: " + ex.Message, (int)Models.Log.enumLog.Error);
                // The error body wraps true plus the exception text. It uses the same shape on
                // every endpoint whatever the success type, so clients tell success from failure
                // by the status code.
                result = new ContentResult
                {
                    Content = JsonConvert.SerializeObject(new ResultadoExcepcion<bool, string>(true, ex.Message)),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status500InternalServerError
                };

            }

            return result;

        }

        /// <summary>
        /// This is a read that uses POST so that the BusquedaCaptura filter can travel in the JSON
        /// body.
        /// </summary>
        [Route("ObtieneCapturasCapturistas")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ObtieneCapturasCapturistas([FromBody] BusquedaCaptura busquedaCaptura)
        {
            ActionResult result;
            Api.Models.Log.Log log = new Api.Models.Log.Log();
            CapturaContext context = HttpContext.RequestServices.GetService(typeof(CapturaContext)) as CapturaContext;

            try
            {
                // Which rows match the Indicador, Tipo and Capturista filter is decided entirely
                // by the context method.
                List<Captura> capturas = context.ObtieneCapturasCapturistas(busquedaCaptura);

                // The list is serialized as returned, inside a ResultadoOK of List<Captura>.
                result = new ContentResult
                {
                    Content = JsonConvert.SerializeObject(new ResultadoOK<List<Models.Captura.Captura>>(capturas)),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception ex)
            {
                log.RegistraLog("CapturaController-ObtieneCapturasCapturistas, Error: " + ex.Message, (int)Models.Log.enumLog.Error);
                result = new ContentResult
                {
                    Content = JsonConvert.SerializeObject(new ResultadoExcepcion<bool, string>(true, ex.Message)),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status500InternalServerError
                };

            }

            return result;
        }

        /// <summary>
        /// This takes the same filter type as ObtieneCapturasCapturistas but delegates to a
        /// different context query.
        /// </summary>
        [Route("ObtieneCapturas")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ObtieneCapturas([FromBody] BusquedaCaptura busquedaCaptura)
        {
            ActionResult result;
            Api.Models.Log.Log log = new Api.Models.Log.Log();
            CapturaContext context = HttpContext.RequestServices.GetService(typeof(CapturaContext)) as CapturaContext;

            try
            {
                List<Captura> capturas = context.ObtieneCapturas(busquedaCaptura);

                result = new ContentResult
                {
                    Content = JsonConvert.SerializeObject(new ResultadoOK<List<Models.Captura.Captura>>(capturas)),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception ex)
            {
                log.RegistraLog("CapturaController-ObtieneCapturas, Error: " + ex.Message, (int)Models.Log.enumLog.Error);
                result = new ContentResult
                {
                    Content = JsonConvert.SerializeObject(new ResultadoExcepcion<bool, string>(true, ex.Message)),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status500InternalServerError
                };

            }

            return result;
        }

        /// <summary>
        /// Receives a full Captura, but which of its fields are written is decided by
        /// CapturaContext.ActualizaRolCaptura.
        /// </summary>
        [Route("ActualizaRolCaptura")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ActualizaRolCaptura([FromBody] Captura captura)
        {
            Api.Models.Log.Log log = new Api.Models.Log.Log();
            CapturaContext context = HttpContext.RequestServices.GetService(typeof(CapturaContext)) as CapturaContext;

            ActionResult result;

            try
            {
                // Success means only that this call did not throw; the 200 body always carries
                // true.
                context.ActualizaRolCaptura(captura);

                result = new ContentResult
                {
                    Content = JsonConvert.SerializeObject(new ResultadoOK<bool>(true)),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception ex)
            {
                log.RegistraLog("CapturaController-ActualizaRolCaptura, Error: " + ex.Message, (int)Models.Log.enumLog.Error);
                result = new ContentResult
                {
                    Content = JsonConvert.SerializeObject(new ResultadoExcepcion<bool, string>(true, ex.Message)),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status500InternalServerError
                };

            }

            return result;
        }


        /// <summary>
        /// The route differs from ActualizaRolCaptura, but the same error handling applies and the
        /// same Captura body is accepted.
        /// </summary>
        [Route("ActualizaCaptura")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ActualizaCaptura([FromBody] Captura captura)
        {
            ActionResult result;
            Api.Models.Log.Log log = new Api.Models.Log.Log();
            CapturaContext context = HttpContext.RequestServices.GetService(typeof(CapturaContext)) as CapturaContext;

            try
            {
                // Any exception from the update becomes a 500 whose body carries the exception
                // message.
                context.ActualizaCaptura(captura);

                result = new ContentResult
                {
                    Content = JsonConvert.SerializeObject(new ResultadoOK<bool>(true)),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception ex)
            {
                log.RegistraLog("CapturaController-ActualizaCaptura, Error: " + ex.Message, (int)Models.Log.enumLog.Error);
                result = new ContentResult
                {
                    Content = JsonConvert.SerializeObject(new ResultadoExcepcion<bool, string>(true, ex.Message)),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status500InternalServerError
                };

            }

            return result;

        }
    }
}
