// Stand-in for the game's server: starts its hub and its web API on this machine, at the address
// set in appsettings.json or given with --urls, and checks the games' due times on a timer.
using System;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;

namespace GameServer
{
    public static class ServerHost
    {
        /// <summary>
        /// The JSON of signals, replies and messages, as the client writes it: members typed as a
        /// base class or interface carry their concrete type.
        /// </summary>
        public static readonly JsonSerializerSettings Json = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        /// <summary>
        /// The server with the game hub at /garvoVoGameINSHub, the hub name the client connects to,
        /// and the web API and content beside it.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Services.AddSignalR();
            builder.Services.AddSingleton<Accounts>();
            builder.Services.AddSingleton<Games>();
            builder.Services.AddSingleton<WebApi>();
            WebApplication app = builder.Build();
            app.MapHub<GameHub>("/garvoVoGameINSHub");
            app.Services.GetRequiredService<WebApi>().Map(app);
            Games games = app.Services.GetRequiredService<Games>();
            TimeSpan period = TimeSpan.FromSeconds(app.Configuration.GetValue("DueTimeCheckSeconds", 10.0));
            Timer timer = new Timer(_ => games.CheckDueTimes(), null, period, period);
            app.Lifetime.ApplicationStopping.Register(timer.Dispose);
            return app;
        }
    }
}
