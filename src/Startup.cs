/*
 * Sets up dependency injection, CORS, JWT bearer authentication and role-based authorization, then
 * builds the request pipeline. Every data context is created once here from the
 * ProductionConnection string and registered as an instance, so every controller resolving it
 * shares that same object for the app's lifetime. MensajesContext also receives the SmsGateway:Url
 * setting. Tokens are checked for issuer, audience, lifetime and signature against the Jwt
 * settings. The Admin and User policies come from Policies.
 */
using System;
using System.Text;
using Api.Context;
using Api.Utils;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.IdentityModel.Tokens;

namespace Api
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddControllers();
            // A ServiceDescriptor built from an instance registers a singleton. The context is
            // constructed right here, so an exception from its constructor stops startup.
            services.Add(new ServiceDescriptor(typeof(CapturaContext), new CapturaContext(Configuration.GetConnectionString("ProductionConnection"))));
            services.Add(new ServiceDescriptor(typeof(RolContext), new RolContext(Configuration.GetConnectionString("ProductionConnection"))));
            services.Add(new ServiceDescriptor(typeof(UsuarioContext), new UsuarioContext(Configuration.GetConnectionString("ProductionConnection"))));
            services.Add(new ServiceDescriptor(typeof(VistasContext), new VistasContext(Configuration.GetConnectionString("ProductionConnection"))));
            services.Add(new ServiceDescriptor(typeof(EstatusContext), new EstatusContext(Configuration.GetConnectionString("ProductionConnection"))));
            services.Add(new ServiceDescriptor(typeof(SucursalesContext), new SucursalesContext(Configuration.GetConnectionString("ProductionConnection"))));
            services.Add(new ServiceDescriptor(typeof(ReportesContext), new ReportesContext(Configuration.GetConnectionString("ProductionConnection"))));
            services.Add(new ServiceDescriptor(typeof(PuestosContext), new PuestosContext(Configuration.GetConnectionString("ProductionConnection"))));
            services.Add(new ServiceDescriptor(typeof(ReferidosContext), new ReferidosContext(Configuration.GetConnectionString("ProductionConnection"))));
            services.Add(new ServiceDescriptor(typeof(PreguntasContext), new PreguntasContext(Configuration.GetConnectionString("ProductionConnection"))));
            services.Add(new ServiceDescriptor(typeof(MensajesContext), new MensajesContext(Configuration.GetConnectionString("ProductionConnection"), Configuration["SmsGateway:Url"])));

            // Allows requests from any origin, with any method and any header.
            services.AddCors(options =>
            {
                options.AddPolicy("APICorsPolicy",
                                  builder => builder.AllowAnyOrigin()
                                    .AllowAnyMethod()
                                    .AllowAnyHeader());
            });

            // "Bearer" is the JwtBearer scheme name, so it becomes the default scheme used to
            // authenticate each request.
            services.AddAuthentication("Bearer")
                .AddJwtBearer(options =>
                {
                    options.RequireHttpsMetadata = false;
                    // Keeps the raw token in the authentication properties, so later code can read
                    // it with GetTokenAsync.
                    options.SaveToken = true;
                    // ClockSkew is set to zero, which removes the default five-minute grace: a
                    // token whose exp is T is rejected from T onward.
                    options.TokenValidationParameters = new TokenValidationParameters()
                    {
                        ValidateIssuer = true,
                        ValidateAudience = true,
                        ValidateLifetime = true,
                        ValidateIssuerSigningKey = true,
                        ValidIssuer = Configuration["Jwt:Issuer"],
                        ValidAudience = Configuration["Jwt:Audience"],
                        IssuerSigningKey = new SymmetricSecurityKey
                                    (Encoding.UTF8.GetBytes(Configuration["Jwt:SecretKey"])),
                        ClockSkew = TimeSpan.Zero
                    };
                });

            // These names must equal the Policy strings used in the Authorize attributes;
            // CapturaController uses "Admin".
            services.AddAuthorization(config =>
            {
                config.AddPolicy("Admin", Policies.AdminPolicy());
                config.AddPolicy("User", Policies.UserPolicy());
            });
        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            if (env.IsDevelopment())
            {
                // Detailed exception pages appear only in the Development environment.
                app.UseDeveloperExceptionPage();
            }

            app.UseHttpsRedirection();

            app.UseRouting();
            // UseCors must come after UseRouting and before authentication and authorization. This
            // lets preflight requests get CORS headers before any auth check rejects them.
            app.UseCors("APICorsPolicy");

            // Authentication runs first so that the user principal exists when UseAuthorization
            // evaluates the role policies.
            app.UseAuthentication();

            app.UseAuthorization();

            app.UseEndpoints(endpoints =>
            {
                // Maps controllers through their attribute routes, such as api/Captura/....
                endpoints.MapControllers();
            });
        }
    }
}
