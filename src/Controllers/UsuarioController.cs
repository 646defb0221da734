/*
 * Exposes user administration over HTTP POST. Each action looks up Context.UsuarioContext in the
 * request's service provider, passes the JSON body to one of its methods and wraps the outcome in
 * a hand-built JSON ContentResult. Success answers 200, with { Result = ... } for queries or {
 * Excecute = true } for commands. Any exception is logged through Models.Log.Log at the error
 * level and answered 500 with { Error = true, Message }. Every action requires the "Admin"
 * authorization policy and the "APICorsPolicy" CORS policy, so both must be registered at startup.
 */
using System;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace Api.Controllers {

    /// <summary>
    /// Action routes combine with this prefix as api/Usuario/&lt;name&gt;, so a POST to
    /// api/Usuario/Login reaches Login.
    /// </summary>
    [Route("api/Usuario")]
    [ApiController]
    [EnableCors("APICorsPolicy")]
    public class UsuarioController : ControllerBase
    {
        /// <summary>
        /// Returns the ResultadoLogin from UsuarioContext.Login unchanged inside Result; whatever
        /// that method decides about the credentials arrives as a 200, and only a thrown exception
        /// becomes a 500.
        /// </summary>
        [Route("Login")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult Login([FromBody] Models.Usuarios.Login login)
        {
            ActionResult res;
            // The log object is created on every request and is used only in the catch block.
            Models.Log.Log log = new Models.Log.Log();
            // GetService returns null when UsuarioContext is not registered, and the as cast also
            // yields null for any other type; the lookup sits outside the try but the first use is
            // inside it, so a missing registration surfaces as a NullReferenceException that is
            // logged and answered with 500.
            var userContext = HttpContext.RequestServices.GetService(typeof(Context.UsuarioContext)) as Context.UsuarioContext;
            try{
                Models.Usuarios.ResultadoLogin resultado = userContext.Login(login);
                // Building a ContentResult bypasses the framework's output formatters, so
                // Newtonsoft.Json's defaults, not the MVC JSON settings, decide the property names
                // and casing of the body.
                res = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Result = resultado }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }catch(Exception ex){
                // The message prefix names the controller and action so a log entry can be traced
                // to this endpoint; the enum is cast to int because that is the level form
                // RegistraLog receives here.
                log.RegistraLog("UsuarioController-Login, Error: " + ex.Message, (int)Models.Log.enumLog.Error);
                // The error body carries no Result field, so clients tell failure apart by the 500
                // status or the Error flag.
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
        /// The posted Usuarios object serves as the query; any filtering happens inside
        /// UsuarioContext.ObtieneUsuarios, and the returned collection is serialized as-is under
        /// Result.
        /// </summary>
        [Route("ObtieneUsuarios")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ObtieneUsuarios([FromBody] Models.Usuarios.Usuarios usuario)
        {
            ActionResult res;
            Models.Log.Log log = new Models.Log.Log();
            var userContext = HttpContext.RequestServices.GetService(typeof(Context.UsuarioContext)) as Context.UsuarioContext;
            try{
                var listaUsuarios = userContext.ObtieneUsuarios(usuario);
                res = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Result = listaUsuarios }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }catch(Exception ex){
                log.RegistraLog("UsuarioController-ObtieneUsuarios, Error: " + ex.Message, (int)Models.Log.enumLog.Error);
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
        /// Returns no data: success only means that UsuarioContext.InsertaUsuario returned without
        /// throwing, which is reported as Excecute = true.
        /// </summary>
        [Route("InsertaUsuario")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult InsertaUsuario([FromBody] Models.Usuarios.Usuarios usuario)
        {
            ActionResult res;
            Models.Log.Log log = new Models.Log.Log();
            var userContext = HttpContext.RequestServices.GetService(typeof(Context.UsuarioContext)) as Context.UsuarioContext;
            try{
                userContext.InsertaUsuario(usuario);
                res =  new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Excecute = true }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }catch(Exception ex){
                log.RegistraLog("UsuarioController-InsertaUsuario, Error: " + ex.Message, (int)Models.Log.enumLog.Error);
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
        /// Uses the same command shape as InsertaUsuario and leaves the whole update to
        /// UsuarioContext.ActualizaUsuario.
        /// </summary>
        [Route("ActualizaUsuario")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult ActualizaUsuario([FromBody] Models.Usuarios.Usuarios usuario)
        {
            ActionResult res;
            Models.Log.Log log = new Models.Log.Log();
            var userContext = HttpContext.RequestServices.GetService(typeof(Context.UsuarioContext)) as Context.UsuarioContext;
            try{
                userContext.ActualizaUsuario(usuario);
                res = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Excecute = true }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }catch(Exception ex){
                log.RegistraLog("UsuarioController-ActualizaUsuario, Error: " + ex.Message, (int)Models.Log.enumLog.Error);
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
        /// Delegates to UsuarioContext.Desbloquea and reports only that it completed without
        /// throwing.
        /// </summary>
        [Route("Desbloquea")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult Desbloquea([FromBody] Models.Usuarios.Usuarios usuarios)
        {
            ActionResult res;
            Models.Log.Log log = new Models.Log.Log();
            var userContext = HttpContext.RequestServices.GetService(typeof(Context.UsuarioContext)) as Context.UsuarioContext;
            try{
                userContext.Desbloquea(usuarios);
                res = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Excecute = true }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }catch(Exception ex){
                log.RegistraLog("UsuarioController-Desbloquea, Error: " + ex.Message, (int)Models.Log.enumLog.Error);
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
        /// A false status from UsuarioContext.UsuarioActivo is still a 200 response with Result =
        /// false; only an exception produces a 500.
        /// </summary>
        [Route("UsuarioActivo")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult UsuarioActivo([FromBody] Models.Usuarios.Usuarios usuarios)
        {
            ActionResult res;
            Models.Log.Log log = new Models.Log.Log();
            var userContext = HttpContext.RequestServices.GetService(typeof(Context.UsuarioContext)) as Context.UsuarioContext;
            try{
                bool estatus = userContext.UsuarioActivo(usuarios);
                res = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Result = estatus }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }catch(Exception ex){
                log.RegistraLog("UsuarioController-UsuarioActivo, Error: " + ex.Message, (int)Models.Log.enumLog.Error);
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
        /// Uses no context service. It builds a Utils.CryptoSecurity and returns DecryptString of
        /// the posted Clave under Result.
        /// </summary>
        [Route("Des")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult Des([FromBody] Models.Usuarios.Login login)
        {
            ActionResult res;
            Models.Log.Log log = new Models.Log.Log();
            // A null login body or an exception from DecryptString is thrown inside this try, so
            // it is logged and answered with 500 like the other actions.
            try{
                var seguridad = new Utils.CryptoSecurity();
                string message = seguridad.DecryptString(login.Clave);
                res = new ContentResult()
                {
                    Content = JsonConvert.SerializeObject(new { Result = message }),
                    ContentType = "application/json",
                    StatusCode = 200
                };
            }catch(Exception ex){
                log.RegistraLog("UsuarioController-Des, Error: " + ex.Message, (int)Models.Log.enumLog.Error);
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
