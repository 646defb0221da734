/*
 * Exposes one POST endpoint, api/Estatus/ObtieneEstatus, restricted to the Admin policy. It asks
 * the EstatusContext service, resolved from the request's services, for the list of Estatus
 * records and returns that list as JSON. Any exception is logged and becomes a 500 JSON body
 * instead of propagating.
 */
namespace Api.Controllers
{
    using Api.Context;
    using Api.Models.Estatus;
    using Api.Models.Log;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Cors;
    using Microsoft.AspNetCore.Mvc;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    [EnableCors("APICorsPolicy")]
    [Route("api/Estatus")]
    [ApiController]
    public class EstatusController : ControllerBase
    {
        [Route("ObtieneEstatus")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ObtieneEstatus()
        {
            ActionResult respuestaActionResult;
            Log log = new Log();
            // The as cast yields null if no EstatusContext is registered. The call inside try
            // would then throw and come out as the 500 response below.
            EstatusContext estatusContext = HttpContext.RequestServices.GetService(typeof(EstatusContext)) as EstatusContext;

            try
            {
                List<Estatus> respuesta = estatusContext.ObtieneEstatus();

                // This is serialized with Newtonsoft directly rather than through the MVC output
                // formatters. The anonymous wrapper gives a body like {"respuesta":[...]}.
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
                log.RegistraLog($"EstatusController-ObtieneEstatus, Error: {excepcion.Message}", (int)enumLog.Error);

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
