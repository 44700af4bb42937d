// The hub stand-in: the app's back-end as a small in-memory web app, seeded from seed.json.
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Hub
{
    public class Program
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        /// <summary>
        /// Builds a hub with a fresh state from the seed (--seed PATH, else seed.json beside the
        /// assembly), listening on --urls or http://127.0.0.1:5080. The state is the HubState service.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls(DefaultUrl);
            }
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var state = HubState.Load(builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
            builder.Services.AddSingleton(state);
            var app = builder.Build();
            Endpoints.Map(app, state);
            return app;
        }

        public static void Main(string[] args) => Build(args).Run();
    }
}
