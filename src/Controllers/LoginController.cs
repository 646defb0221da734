/*
 * Issues signed JWTs to callers whose user name and password match an entry in the Usuarios
 * configuration section. It also exposes two endpoints that pass a Clave string through
 * CryptoSecurity. The constructor loads the user list from configuration for each controller
 * instance. Login checks credentials with AuthenticateUser and, on a match, builds the token with
 * GenerateJWTToken from the Jwt:SecretKey, Jwt:Issuer and Jwt:Audience settings.
 */
namespace Api.Controllers
{
    using Api.Models.Jwt;
    using Api.Models.Usuarios;
    using Api.Utils;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Cors;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.Extensions.Configuration;
    using Microsoft.IdentityModel.Tokens;
    using System;
    using System.Collections.Generic;
    using System.IdentityModel.Tokens.Jwt;
    using System.Linq;
    using System.Security.Claims;
    using System.Text;

    [EnableCors("APICorsPolicy")]
    [Route("api/Login")]
    [ApiController]
    public class LoginController : ControllerBase
    {
        private readonly IConfiguration _config;
        private List<User> appUsers;

        public LoginController(IConfiguration config)
        {
            _config = config;
            appUsers = config.GetSection("Usuarios").Get<List<User>>();
        }

        [HttpPost]
        [AllowAnonymous]
        public IActionResult Login([FromBody] User login)
        {
            // The response starts as 401 and is replaced only when a user matches, so a wrong user
            // name and a wrong password give the same response.
            IActionResult response = Unauthorized();
            User user = AuthenticateUser(login);

            if (user != null)
            {
                string tokenString = GenerateJWTToken(user);

                response = Ok(new
                {
                    token = tokenString,
                    userDetails = user,
                });
            }
            return response;
        }

        [Route("Encrypt")]
        [HttpPost]
        [AllowAnonymous]
        public ActionResult Encrypt([FromBody] Login login)
        {
            ActionResult respuesta;
            CryptoSecurity cryptoSecurity = new CryptoSecurity();
            // Open to anonymous callers, unlike Decrypt. There is no try/catch here, so an
            // exception from CryptoSecurity goes to the framework's error handling rather than
            // producing a JSON error body.
            string clave = cryptoSecurity.EncryptString(login.Clave);

            respuesta = Ok(new
            {
                clave
            });

            return respuesta;
        }

        [Route("Decrypt")]
        [HttpPost]
        [Authorize(Policy = "Admin")]
        public ActionResult Decrypt([FromBody] Login login)
        {
            ActionResult respuesta;
            CryptoSecurity cryptoSecurity = new CryptoSecurity();
            string clave = cryptoSecurity.DecryptString(login.Clave);

            respuesta = Ok(new
            {
                clave
            });

            return respuesta;
        }

        private User AuthenticateUser(User loginCredentials)
        {
            // Both fields must match exactly, using ordinal, case-sensitive string equality. No
            // match gives null, and more than one matching entry makes SingleOrDefault throw.
            User user = appUsers.SingleOrDefault(x => x.UserName == loginCredentials.UserName && x.Password == loginCredentials.Password);

            return user;
        }

        private string GenerateJWTToken(User userInfo)
        {
            SymmetricSecurityKey securityKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_config["Jwt:SecretKey"]));
            SigningCredentials credentials = new SigningCredentials(securityKey, SecurityAlgorithms.HmacSha256);

            // sub carries the user name and jti a fresh GUID, so two logins by the same user get
            // tokens with different jti values.
            var claims = new[]{
                 new Claim("sub", userInfo.UserName),
                 new Claim("fullName", userInfo.FullName),
                 new Claim("role",userInfo.UserRole),
                 new Claim("jti", Guid.NewGuid().ToString())
           };

            // The token expires one minute after DateTime.Now at the moment it is built.
            var token = new JwtSecurityToken(_config["Jwt:Issuer"],
                                              _config["Jwt:Audience"],
                                              claims,
                                              expires: DateTime.Now.AddMinutes(1),
                                              signingCredentials: credentials);
            // WriteToken returns the compact header.payload.signature string, signed with
            // HMAC-SHA256 over the UTF-8 bytes of the configured secret.
            string tokenAsString = new JwtSecurityTokenHandler().WriteToken(token);

            return tokenAsString;
        }
    }
}
