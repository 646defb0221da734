/*
 * Starts the web host with the default builder, handing service registration and pipeline setup to
 * Startup.
 */
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Api
{
    public class Program
    {
        public static void Main(string[] args)
        {
            CreateHostBuilder(args).Build().Run();
        }

        public static IHostBuilder CreateHostBuilder(string[] args) =>
            Host.CreateDefaultBuilder(args)
                .ConfigureWebHostDefaults(webBuilder =>
                {
                    // Listens on ports 5000 and 5001 on every IPv4 interface, both over plain
                    // HTTP.
                    webBuilder.UseUrls("http://0.0.0.0:5000", "http://0.0.0.0:5001");
                    webBuilder.UseStartup<Startup>();
                });
    }
}
