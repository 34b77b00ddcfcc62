/*
 * Stand-in for the REST servers the app calls: starts an ASP.NET Core minimal API on 127.0.0.1
 * with the central endpoints at the root, DAY_LUNCH sites under sites/{siteId}/, EASY_LUNCH nodes
 * under nodes/{nodeId}/ and the usage-log upload under honestlytics/. Tests start it in-process.
 */
using System.Net;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace StubServer
{
    public sealed class ServerHost : IAsyncDisposable
    {
        readonly WebApplication app;

        public string BaseAddress { get; }
        public ServerState State { get; }

        ServerHost(WebApplication app, ServerState state, string baseAddress)
        {
            this.app = app;
            State = state;
            BaseAddress = baseAddress;
        }

        public static async Task<ServerHost> StartAsync(int port = 0, string seedPath = null)
        {
            var state = ServerState.Load(seedPath);
            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, port));
            var app = builder.Build();

            // One request at a time: the state is plain lists.
            var gate = new SemaphoreSlim(1, 1);
            app.Use(async (ctx, next) =>
            {
                await gate.WaitAsync();
                try { await next(ctx); } finally { gate.Release(); }
            });

            EasyLunchApi.Map(app, state);
            DayLunchApi.Map(app, state);

            await app.StartAsync();
            var address = app.Services.GetService(typeof(IServer)) is IServer server
                ? server.Features.Get<IServerAddressesFeature>().Addresses.First()
                : "http://127.0.0.1:" + port;
            var uri = new Uri(address);
            return new ServerHost(app, state, $"http://127.0.0.1:{uri.Port}/");
        }

        /// <summary>Ends when the host is stopped (Ctrl+C or SIGTERM to the program).</summary>
        internal Task WaitForShutdownAsync() => app.WaitForShutdownAsync();

        public async ValueTask DisposeAsync()
        {
            await app.StopAsync();
            await app.DisposeAsync();
        }

        // ---- helpers shared by the endpoint files ----

        // Nulls are left out: the app tests members against null with Newtonsoft, where a JSON null is not null.
        static readonly JsonSerializerOptions Exact = new() { PropertyNamingPolicy = null, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };

        /// <summary>A JSON reply with the member names exactly as written.</summary>
        internal static IResult Json(object value, int status = 200) => Results.Json(value, Exact, statusCode: status);
        /// <summary>A non-success reply carrying resultDescription, which HTTPBase reads.</summary>
        internal static IResult Error(int status, string description) =>
            Results.Json(new { result = 1, resultDescription = description }, Exact, statusCode: status);

        internal static string Base(HttpRequest req) => $"{req.Scheme}://{req.Host}/";

        internal static async Task<JsonElement> Body(HttpRequest req)
        {
            try { return (await JsonDocument.ParseAsync(req.Body)).RootElement; }
            catch (JsonException) { return default; }
        }

        internal static string Str(JsonElement e, string name) =>
            e.ValueKind == JsonValueKind.Object && e.TryGetProperty(name, out var v) && v.ValueKind != JsonValueKind.Null
                ? (v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText())
                : null;
    }
}
