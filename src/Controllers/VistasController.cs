/*
 * Lists views over POST under api/Vistas. Each action resolves a context from the request
 * services, calls one method and returns its list as 200 { Result }, or logs the exception and
 * returns 500 { Error, Message }. The two actions read from different contexts:
 * Context.VistasContext for views and Context.RolContext for views by role, so both must be
 * registered. Both actions require the "Admin" policy and "APICorsPolicy".
 */
using System;
using Api.Models.Vistas;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace Api.Controllers {
    
    [Route("api/Vistas")]
    [ApiController]
    [EnableCors("APICorsPolicy")]
    public class VistasController : ControllerBase
    {
        /// <summary>
        /// The Vistas parameter lacks [FromBody], but [ApiController] infers body binding for
        /// complex types, so it is read from the JSON body like the other actions.
        /// </summary>
        [Route("ObtieneVistas")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ObtieneVistas(Vistas vista)
        {
            ActionResult res;
            Models.Log.Log log = new Models.Log.Log();
            // If VistasContext is not registered this is null, and the call inside the try throws
            // a NullReferenceException that ends as a logged 500.
            var vistasContext = HttpContext.RequestServices.GetService(typeof(Context.VistasContext)) as Context.VistasContext;
            try{
                var lista = vistasContext.ObtieneVistas(vista);
                res = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Result = lista }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }catch(Exception ex){
                log.RegistraLog("VistasController-ObtieneVistas, Error: " + ex.Message, (int)Models.Log.enumLog.Error);
                res = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Error = true, Message = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = 500
                };
            }
            return res;
        }

        /// <summary>
        /// Although routed under api/Vistas, this action queries RolContext.ObtieneVistasPorRol
        /// with the posted Roles; its log entries are still tagged VistasController.
        /// </summary>
        [Route("ObtieneVistasPorRol")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ObtieneVistasPorRol([FromBody] Models.Roles.Roles roles)
        {
            ActionResult res;
            Models.Log.Log log = new Models.Log.Log();
            var rolContext = HttpContext.RequestServices.GetService(typeof(Context.RolContext)) as Context.RolContext;
            try{
                var lista = rolContext.ObtieneVistasPorRol(roles);
                res = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Result = lista }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }catch(Exception ex){
                log.RegistraLog("VistasController-ObtieneVistasPorRol, Error: " + ex.Message, (int)Models.Log.enumLog.Error);
                res = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Error = true, Message = ex.Message }),
                    ContentType = "application/json",
                    StatusCode = 500
                };
            }
            return res;
        }
    }

}
