/*
 * Exposes branch listing, creation and update over POST endpoints under api/Sucursales, all
 * restricted to the Admin policy. Each action resolves SucursalesContext from the request's
 * services, passes the Sucursales body to the matching context method, and serializes the outcome
 * with Newtonsoft into a ContentResult. Listing returns the branches, while the two writes return
 * only a res flag. Exceptions are logged and returned as a 500 with the message in Msg.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Api.Models.Log;
using Api.Context;
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Cors;
using Api.Models.Sucursales;

namespace Api.Controllers
{
    [EnableCors("APICorsPolicy")]
    [Route("api/Sucursales")]
    [ApiController]
    public class SucursalesController : ControllerBase
    {
        [Route("ObtieneSucursales")]
        [HttpPost]
        [Microsoft.AspNetCore.Authorization.Authorize(Policy = "Admin")]
        public ActionResult ObtieneSucursales(Sucursales sucursal)
        {
            ActionResult resultado;
            var log = new Api.Models.Log.Log();
            // If the context is not registered this is null, and the exception from the next call
            // is caught and returned as a 500.
            SucursalesContext Lectura = HttpContext.RequestServices.GetService(typeof(SucursalesContext)) as SucursalesContext;
            try
            {
                // The list is sent as {"Sucursales":[...]}; an empty list serializes as an empty
                // array with status 200.
                List<Sucursales> sucursales = Lectura.ObtieneSucursales(sucursal);

                resultado = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new
                    {
                        Sucursales = sucursales
                    }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception ex)
            {
                // Logged as an Error like the other handlers. The exception text is
                // also returned to the caller.
                log.RegistraLog("SucursalesController-ObtieneSucursales, Error: " + ex.Message, (int)enumLog.Error);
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

        [Route("InsertaSucursal")]
        [HttpPost]
        [Microsoft.AspNetCore.Authorization.Authorize(Policy = "Admin")]
        public ActionResult InsertaSucursal([FromBody] Sucursales sucursal)
        {
            ActionResult resultado;
            var log = new Api.Models.Log.Log();
            SucursalesContext Lectura = HttpContext.RequestServices.GetService(typeof(SucursalesContext)) as SucursalesContext;
            try
            {
                // Nothing is returned by the insert, so clients get no id for the new branch, only
                // res true on success.
                Lectura.InsertaSucursal(sucursal);

                resultado = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new
                    {
                        res = true
                    }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception ex)
            {
                log.RegistraLog("SucursalesController-InsertaSucursal, Error: " + ex.Message, (int)enumLog.Error);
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

        [Route("ActualizaSucursal")]
        [HttpPost]
        [Microsoft.AspNetCore.Authorization.Authorize(Policy = "Admin")]
        public ActionResult ActualizaSucursal([FromBody] Sucursales sucursal)
        {
            ActionResult resultado;
            var log = new Api.Models.Log.Log();
            SucursalesContext Lectura = HttpContext.RequestServices.GetService(typeof(SucursalesContext)) as SucursalesContext;
            try
            {
                // As with the insert, res true means only that the update call finished without
                // throwing.
                Lectura.ActualizaSucursal(sucursal);

                resultado = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new
                    {
                        res = true
                    }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception ex)
            {
                log.RegistraLog("SucursalesController-ActualizaSucursal, Error: " + ex.Message, (int)enumLog.Error);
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
