/*
 * Exposes six report queries as POST endpoints that hand the request body to ReportesContext and
 * return its result as JSON. Every action follows one path: resolve the context from the request's
 * service provider, call the matching context method with the ParametrosReportes body, and wrap
 * the result in a one-property anonymous object. Any exception thrown by that call or by
 * serialization is caught, written to the log, and returned as a 500 response carrying the
 * exception message. The actions share no state; each builds its own Log and context reference per
 * request.
 */
using Api.Context;
using Api.Models.Log;
using Api.Models.Reportes;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace Api.Controllers
{
    /// <summary>
    /// The class route is a prefix for the action routes, so ReporteDiario is reached at POST
    /// api/Reportes/ReporteDiario; the named CORS policy and ApiController behaviour apply to every
    /// action below.
    /// </summary>
    [EnableCors("APICorsPolicy")]
    [Route("api/Reportes")]
    [ApiController]
    public class ReportesController : ControllerBase
    {
        /// <summary>
        /// Requests that fail the Admin authorization policy are rejected before this body runs, so
        /// the method itself does no permission checks.
        /// </summary>
        [Route("ReporteCapturaDratarel")]
        [HttpPost]
        [Microsoft.AspNetCore.Authorization.Authorize(Policy = "Admin")]
        public ActionResult ReporteCapturaDratarel([FromBody] ParametrosReportes ParametrosReportes)
        {
            // Both the try and catch branches assign this variable, so there is exactly one return
            // point and the compiler's definite-assignment rule holds.
            ActionResult resultado;
            // A new Log instance is made per request; it is only used when the catch branch runs.
            var log = new Api.Models.Log.Log();
            // The as cast yields null when ReportesContext is not registered; the call below then
            // throws inside the try, so the client gets a 500 whose Msg is the null-reference
            // message rather than an unhandled error.
            ReportesContext Lectura = HttpContext.RequestServices.GetService(typeof(ReportesContext)) as ReportesContext;
            try
            {
                // The parameters are passed through unchanged; no validation happens in the
                // controller, so missing or out-of-range fields are left to the context method.
                var data = Lectura.ReporteCapturaDratarel(ParametrosReportes);

                // ContentResult writes the string directly and skips the MVC output formatters, so
                // the response shape is fixed here by Newtonsoft, e.g. a result list becomes
                // {"Data":[...]}; serialization runs inside the try, so a failure there also
                // becomes a 500.
                resultado = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new
                    {
                        Data = data
                    }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (System.Exception ex)
            {
                // The log entry is written with severity enumLog.Error, the value every handler in
                // these controllers passes for caught errors.
                log.RegistraLog("ReportesController-ReporteCapturaDratarel, Error: " + ex.Message, (int)enumLog.Error);
                // Error responses always have the shape {"Error":true,"Msg":"..."}, letting
                // clients tell them apart from success bodies, which never contain an Error
                // property.
                resultado = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new
                    {
                        Error = true,
                        Msg = ex.Message
                    }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status500InternalServerError
                };
            }
            return resultado;
        }

        [Route("ReporteDiario")]
        [HttpPost]
        [Microsoft.AspNetCore.Authorization.Authorize(Policy = "Admin")]
        public ActionResult ReporteDiario([FromBody] ParametrosReportes ParametrosReportes)
        {
            ActionResult resultado;
            var log = new Api.Models.Log.Log();
            ReportesContext Lectura = HttpContext.RequestServices.GetService(typeof(ReportesContext)) as ReportesContext;
            try
            {
                // Same flow as ReporteCapturaDratarel; the daily report result is returned under
                // the Data property.
                var data = Lectura.ReporteDiario(ParametrosReportes);

                resultado = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new
                    {
                        Data = data
                    }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (System.Exception ex)
            {
                log.RegistraLog("ReportesController-ReporteDiario, Error: " + ex.Message, (int)enumLog.Error);
                resultado = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new
                    {
                        Error = true,
                        Msg = ex.Message
                    }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status500InternalServerError
                };
            }
            return resultado;
        }

        [Route("ReporteVentas")]
        [HttpPost]
        [Microsoft.AspNetCore.Authorization.Authorize(Policy = "Admin")]
        public ActionResult ReporteVentas([FromBody] ParametrosReportes ParametrosReportes)
        {
            ActionResult resultado;
            var log = new Api.Models.Log.Log();
            ReportesContext Lectura = HttpContext.RequestServices.GetService(typeof(ReportesContext)) as ReportesContext;
            try
            {
                // Unlike the Data-keyed reports, this action returns its result under the Ventas
                // property, so clients must read that key.
                var data = Lectura.ReporteVentas(ParametrosReportes);

                resultado = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new
                    {
                        Ventas = data
                    }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (System.Exception ex)
            {
                log.RegistraLog("ReportesController-ReporteVentas, Error: " + ex.Message, (int)enumLog.Error);
                resultado = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new
                    {
                        Error = true,
                        Msg = ex.Message
                    }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status500InternalServerError
                };
            }
            return resultado;
        }

        [Route("ReporteCaptura")]
        [HttpPost]
        [Microsoft.AspNetCore.Authorization.Authorize(Policy = "Admin")]
        public ActionResult ReporteCaptura([FromBody] ParametrosReportes ParametrosReportes)
        {
            ActionResult resultado;
            var log = new Api.Models.Log.Log();
            ReportesContext Lectura = HttpContext.RequestServices.GetService(typeof(ReportesContext)) as ReportesContext;
            try
            {
                // Returned under Data, the same key as the other capture report.
                var data = Lectura.ReporteCaptura(ParametrosReportes);

                resultado = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new
                    {
                        Data = data
                    }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (System.Exception ex)
            {
                log.RegistraLog("ReportesController-ReporteCaptura, Error: " + ex.Message, (int)enumLog.Error);
                resultado = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new
                    {
                        Error = true,
                        Msg = ex.Message
                    }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status500InternalServerError
                };
            }
            return resultado;
        }

        [Route("ObtieneVentas")]
        [HttpPost]
        [Microsoft.AspNetCore.Authorization.Authorize(Policy = "Admin")]
        public ActionResult ObtieneVentas([FromBody] ParametrosReportes ParametrosReportes)
        {
            ActionResult resultado;
            var log = new Api.Models.Log.Log();
            ReportesContext Lectura = HttpContext.RequestServices.GetService(typeof(ReportesContext)) as ReportesContext;
            try
            {
                // The result is returned under Ventas, the same key ReporteVentas uses, though it
                // calls a different context method.
                var data = Lectura.ObtieneVentas(ParametrosReportes);

                resultado = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new
                    {
                        Ventas = data
                    }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (System.Exception ex)
            {
                log.RegistraLog("ReportesController-ObtieneVentas, Error: " + ex.Message, (int)enumLog.Error);
                resultado = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new
                    {
                        Error = true,
                        Msg = ex.Message
                    }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status500InternalServerError
                };
            }
            return resultado;
        }

        [Route("ObtieneIngreso")]
        [HttpPost]
        [Microsoft.AspNetCore.Authorization.Authorize(Policy = "Admin")]
        public ActionResult ObtieneIngreso([FromBody] ParametrosReportes ParametrosReportes)
        {
            ActionResult resultado;
            var log = new Api.Models.Log.Log();
            ReportesContext Lectura = HttpContext.RequestServices.GetService(typeof(ReportesContext)) as ReportesContext;
            try
            {
                // The result is returned under the Promedio property.
                var data = Lectura.ObtieneIngreso(ParametrosReportes);

                resultado = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new
                    {
                        Promedio = data
                    }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (System.Exception ex)
            {
                log.RegistraLog("ReportesController-PromedioAprobacion, Error: " + ex.Message, (int)enumLog.Error);
                resultado = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new
                    {
                        Error = true,
                        Msg = ex.Message
                    }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status500InternalServerError
                };
            }
            return resultado;
        }

    }
}
