// Stand-in for the FMP analytics server, written from FMPClient's calls
// (Assembly-CSharp/src/System/FMPClient.cs). The game reaches it through HTTP_PROXY, so the
// requests arrive in absolute form (GET http://analytics.example/FMP/... HTTP/1.1).
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace FMPServer
{
    public static class Server
    {
        static readonly object LogLock = new object();

        public static void Main(string[] args)
        {
            int port = 0;
            string logPath = Path.Combine(Path.GetTempPath(), "fmp-events.log");
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[++i]);
                else if (args[i] == "--log") logPath = args[++i];
            }
            var app = Start(port, logPath);
            Console.WriteLine("FMP event log: " + Path.GetFullPath(logPath));
            Console.WriteLine("FMPServer listening on http://127.0.0.1:" + Port(app));
            app.WaitForShutdown();
        }

        /// Starts the server on 127.0.0.1:port (0 = any free port) without blocking.
        public static WebApplication Start(int port, string logPath)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var app = builder.Build();
            app.Urls.Add("http://127.0.0.1:" + port);

            string data = Path.Combine(AppContext.BaseDirectory, "data");

            app.Use(async (context, next) =>
            {
                Console.WriteLine("FMP request: " + context.Request.Method + " " + context.Request.Path + context.Request.QueryString);
                await next();
            });

            app.MapGet("/FMP/EventLog", (HttpRequest request) =>
            {
                // Query values come URL-decoded; eventName and eventParam were escaped by the client.
                string line = string.Format("clientId={0} eventName={1} clientTime={2} eventParam={3}",
                    request.Query["clientId"], request.Query["eventName"], request.Query["clientTime"], request.Query["eventParam"])
                    .Replace('\r', ' ').Replace('\n', ' ');
                lock (LogLock)
                {
                    File.AppendAllText(logPath, line + Environment.NewLine);
                }
                Console.WriteLine("FMP event: " + line);
                return Results.Text("OK");
            });

            app.MapGet("/FMP/ApplicationSettingsJson", () =>
                Results.Text(File.ReadAllText(Path.Combine(data, "settings.json")), "application/json"));

            app.MapGet("/FMP/ApplicationAnnouncementsJson", (HttpRequest request) =>
            {
                string location = request.Query["Location"];
                string language = request.Query["Language"];
                string dir = Path.Combine(data, "announcements");
                if (!IsPlainName(location) || (!string.IsNullOrEmpty(language) && !IsPlainName(language)))
                    return Results.Text("[]", "application/json");
                string path = Path.Combine(dir, location + "." + language + ".json");
                if (string.IsNullOrEmpty(language) || !File.Exists(path))
                    path = Path.Combine(dir, location + ".json");
                return Results.Text(File.Exists(path) ? File.ReadAllText(path) : "[]", "application/json");
            });

            app.MapMethods("/FMP/ApplicationFile", new[] { "GET", "HEAD" }, (HttpRequest request) =>
            {
                string name = request.Query["fileName"];
                if (string.IsNullOrEmpty(name) || name != Path.GetFileName(name) || name.Contains('\\'))
                    return Results.NotFound();
                string path = Path.Combine(data, "files", name);
                if (!File.Exists(path))
                    return Results.NotFound();
                string type;
                if (!new FileExtensionContentTypeProvider().TryGetContentType(name, out type))
                    type = "application/octet-stream";
                return Results.File(path, type, enableRangeProcessing: true);
            });

            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        /// The port the started server is bound to.
        public static int Port(WebApplication app)
        {
            return new Uri(app.Urls.First()).Port;
        }

        static bool IsPlainName(string s)
        {
            return !string.IsNullOrEmpty(s) && s.All(char.IsAsciiLetterOrDigit);
        }
    }
}
