/*
 * Exposes role administration over POST endpoints: listing roles, creating and updating a role,
 * and adding or removing role-to-view links. Each action resolves RolContext from the request's
 * service provider, forwards the JSON body to the matching context method, and returns a small
 * JSON object. Reads return the data, inserts of a role return the new id, and the remaining
 * writes return a res flag. Any exception is logged and turned into a 500 response whose body
 * carries the exception message.
 */
using System;
using Api.Context;
using Api.Models.Log;
using Api.Models.Roles;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace Api.Controllers
{
    /// <summary>
    /// All action routes hang off api/Roles, e.g. POST api/Roles/InsertaRol, and every one requires
    /// the Admin policy.
    /// </summary>
    [EnableCors("APICorsPolicy")]
    [Route("api/Roles")]
    [ApiController]
    public class RolesController : ControllerBase
    {

        [Route("ObtieneRoles")]
        [HttpPost]
        [Microsoft.AspNetCore.Authorization.Authorize(Policy = "Admin")]
        public ActionResult ObtieneRoles([FromBody] Roles rol)
        {
            ActionResult resultado;
            var log = new Api.Models.Log.Log();
            // A null here, from an unregistered RolContext, only surfaces as an exception on the
            // next call, which the catch turns into a 500.
            RolContext Lectura = HttpContext.RequestServices.GetService(typeof(RolContext)) as RolContext;
            try
            {
                var roles = Lectura.ObtieneRoles(rol);

                // The result is wrapped as {"Roles": ...}; ContentResult sends this string as-is,
                // bypassing the configured output formatters.
                resultado = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new
                    {
                        Roles = roles
                    }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception ex)
            {
                log.RegistraLog("RolesController-ObtieneRoles, Error: " + ex.Message, (int)enumLog.Error);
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

        [Route("InsertaRol")]
        [HttpPost]
        [Microsoft.AspNetCore.Authorization.Authorize(Policy = "Admin")]
        public ActionResult InsertaRol([FromBody] Roles roles)
        {
            ActionResult resultado;
            var log = new Api.Models.Log.Log();
            RolContext Lectura = HttpContext.RequestServices.GetService(typeof(RolContext)) as RolContext;
            try
            {
                // The integer returned by the context is sent back as id, which callers need to
                // link views to the new role.
                int rol = Lectura.InsertaRol(roles);

                resultado = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new
                    {
                        id = rol
                    }),
                    ContentType = "application/json",
                    StatusCode = StatusCodes.Status200OK
                };
            }
            catch (Exception ex)
            {
                // The message goes both to the log, with severity Error, and back to the client in
                // Msg.
                log.RegistraLog("RolesController-InsertaRol, Error: " + ex.Message, (int)enumLog.Error);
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

        [Route("InsertaRolVista")]
        [HttpPost]
        [Microsoft.AspNetCore.Authorization.Authorize(Policy = "Admin")]
        public ActionResult InsertaRolVista([FromBody] RolVistas rolVistas)
        {
            ActionResult resultado;
            var log = new Api.Models.Log.Log();
            RolContext Lectura = HttpContext.RequestServices.GetService(typeof(RolContext)) as RolContext;
            try
            {
                // The context call returns nothing, so the res value below only means that no
                // exception was thrown.
                Lectura.InsertaRolVista(rolVistas);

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
                log.RegistraLog("RolesController-InsertaRolVista, Error: " + ex.Message, (int)enumLog.Error);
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

        [Route("EliminaRolVista")]
        [HttpPost]
        [Microsoft.AspNetCore.Authorization.Authorize(Policy = "Admin")]
        public ActionResult EliminaRolVista([FromBody] RolVistas rolVistas)
        {
            ActionResult resultado;
            var log = new Api.Models.Log.Log();
            RolContext Lectura = HttpContext.RequestServices.GetService(typeof(RolContext)) as RolContext;
            try
            {
                // Success is reported the same way as the insert: res is true whenever this call
                // completes without throwing.
                Lectura.EliminaRolVista(rolVistas);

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
                log.RegistraLog("RolesController-EliminaRolVista, Error: " + ex.Message, (int)enumLog.Error);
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

        [Route("ActualizaRol")]
        [HttpPost]
        [Microsoft.AspNetCore.Authorization.Authorize(Policy = "Admin")]
        public ActionResult ActualizaRol([FromBody] Roles roles)
        {
            ActionResult resultado;
            var log = new Api.Models.Log.Log();
            RolContext Lectura = HttpContext.RequestServices.GetService(typeof(RolContext)) as RolContext;
            try
            {
                // No row count or updated record comes back; a 200 with res true only means the
                // update call did not throw.
                Lectura.ActualizaRol(roles);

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
                log.RegistraLog("RolesController-ActualizaRol, Error: " + ex.Message, (int)enumLog.Error);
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
